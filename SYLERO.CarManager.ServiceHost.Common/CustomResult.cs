namespace SYLERO.CarManager.ServiceHost.Common
{
    /// <summary>
    /// The JSON body of every API action: a code, a message and the data; the paged form also
    /// carries pageIndex, count and totalCount.
    /// </summary>
    public class CustomResult
    {
        /// <summary>
        /// Code of a successful call.
        /// </summary>
        public const int SuccessCode = 0;

        public int Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
        public int? pageIndex { get; set; }
        public int? count { get; set; }
        public int? totalCount { get; set; }

        public static CustomResult Success(object data, string message = null)
        {
            return new CustomResult { Code = SuccessCode, Message = message, Data = data };
        }

        public static CustomResult Success(int pageIndex, int count, int totalCount, object data, string message = null)
        {
            return new CustomResult { Code = SuccessCode, Message = message, Data = data, pageIndex = pageIndex, count = count, totalCount = totalCount };
        }

        public static CustomResult Fail(int code, string message = null, object data = null)
        {
            return new CustomResult { Code = code, Message = message, Data = data };
        }
    }
}
