namespace SYLERO.CarManager.ServiceHost.Common
{
    // The result codes of the API. A failed token check answers 100000005, a failed login token
    // 100000004, every other failure 100000003. Each group of controllers names them its own way.

    public enum COMMON_RESULT
    {
        UNKNOW_SERVER_ERROR = 100000003,
        TOKEN_CHECKED_FAIL = 100000004,
        CHECK_TOKEN_FAIL = 100000005
    }

    public enum CodeDefine
    {
        ErrorOccurred = 100000003,
        SecurityValidateFailed = 100000005
    }

    public enum CustomResultEnum
    {
        OperationError = 100000003,
        TokenError = 100000005
    }

    public enum CustomState
    {
        Fail = 100000003,
        VerificationFail = 100000005
    }

    public enum ESystemReturnCode
    {
        RC_SQL_ERROR = 100000003,
        RC_TOKEN_INVALIDATED = 100000005
    }

    public enum ReturnCodeEnum
    {
        OpreateFailCode = 100000003,
        TokenFailCode = 100000005
    }

    public enum ServerResultEnum
    {
        SearchDataError = 100000003,
        TokenCheckFailed = 100000005
    }

    public static class ResultCode
    {
        public const int OperateFail = 100000003;
        public const int Fail = 100000003;
        public const int TokenError = 100000005;
        public const int SafeFail = 100000005;
    }

    public static class ResultState
    {
        public const int OperateFail = 100000003;
        public const int SecurityCode = 100000005;
    }

    public static class CustomStatus
    {
        public const int OkDataIsEmpty = 100000003;
        public const int OkUnkown = 100000005;
    }

    public static class CustomResultCode
    {
        public const int Exception = 100000003;
        public const int TokenLostEfficacy = 100000005;
    }

    public static class ServiceHostErrorCode
    {
        public const int SystemError = 100000003;
        public const int SecurityChecking = 100000005;
    }

    public static class ServiceHostMessage
    {
        public const string SecurityChecking = "安全验证失败，请重新登录";
    }

    public static class ErrorMessage
    {
        public const string AuthFailed = "安全验证失败，请重新登录";
        public const string QueryFailed = "查询数据失败";
        public const string SqlFailed = "数据库操作失败";
        public const string SoftWareExist = "名称为{0}、版本为{1}的软件已存在";
        public const string SoftWareDeleteFailed = "删除软件失败";
        public const string SoftWareTypeDeleteFailed = "删除软件类型失败";
    }

    public static class Constants
    {
        public const string ReadDataException = "读取数据时发生异常";
        public const string WriteDataException = "写入数据时发生异常";
    }

    /// <summary>
    /// Socket message prefixes; the controllers append 01 (add), 02 (modify) or 03 (delete).
    /// </summary>
    public static class FlagNumber
    {
        public const string DocmentFlage = Helpers.TcpHeader.DocmentInfoChange;
        public const string DocmentTypeFlage = Helpers.TcpHeader.DocmentTypeChange;
    }
}

namespace SYLERO.CarManager.ServiceHost.Common.Enums
{
    /// <summary>
    /// Codes of the system-order and unqualified-record API.
    /// </summary>
    public static class ErrorCode
    {
        public const int BuniessLogError = 100000003;
        public const int HaveNotMatchAuthorize = 100000005;
    }
}
