namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Codes of the platform configuration API.
    /// </summary>
    public enum ErrorCode
    {
        OperationEntityError = 100000003,
        AccountSecurityVerificationFailed = 100000005
    }
}
