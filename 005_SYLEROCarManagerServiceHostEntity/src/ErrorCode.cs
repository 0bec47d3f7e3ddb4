namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// Codes of the software API, seen by the controllers that import the entities.
    /// </summary>
    public static class ErrorCode
    {
        public const int Exception_10000 = 100000003;
        public const int QueryFailed_10000 = 100000003;
        public const int SqlFailed_10000 = 100000003;
        public const int NotFindSoftWareById_10000 = 100000003;
        public const int NotFindSoftWareTypeById_10000 = 100000003;
        public const int SoftWareExist_10000 = 100000003;
        public const int SoftWareTypeExist_10000 = 100000003;
        public const int SoftWareDeleteFailed_10000 = 100000003;
        public const int SoftWareTypeDeleteFailed_10000 = 100000003;
        public const int AuthFailed_10000 = 100000005;
        public const int TokenExpire_10000 = 100000005;
    }
}
