namespace SYLERO.CarManager.ServiceHost.Common
{
    /// <summary>
    /// The failure codes of the API; a success answers CustomResult.SuccessCode.
    /// </summary>
    public static class ResultCode
    {
        /// <summary>
        /// Any failure but a token's.
        /// </summary>
        public const int Fail = 100000003;

        /// <summary>
        /// The login token (the encrypted server time) was refused.
        /// </summary>
        public const int LoginTokenError = 100000004;

        /// <summary>
        /// The session token was refused: the client signs in again.
        /// </summary>
        public const int TokenError = 100000005;
    }

    public static class ErrorMessage
    {
        public const string AuthFailed = "安全验证失败，请重新登录";
        public const string QueryFailed = "查询数据失败";
        public const string SqlFailed = "数据库操作失败";
        public const string SoftWareExist = "名称为{0}、版本为{1}的软件已存在";
        public const string SoftWareDeleteFailed = "删除软件失败";
        public const string SoftWareTypeDeleteFailed = "删除软件类型失败";
        public const string ReadDataException = "读取数据时发生异常";
        public const string WriteDataException = "写入数据时发生异常";
    }
}
