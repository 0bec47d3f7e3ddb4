/*
 * Bundles paging values, a token, the acting user id and an untyped Data payload for a query.
 */
namespace SYLERO.CarManager.ServiceHost.Model
{
    public  class QueryParam
    {
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
        public string Token { get; set; }
        public object Data { get; set; }
        public int UserId { get; set; }
    }
}
