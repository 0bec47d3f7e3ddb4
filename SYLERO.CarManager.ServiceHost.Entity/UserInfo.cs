/*
 * An account record; Session.CreateToken takes one of these and stores only its Id against the new
 * token, so the rest of the account is not kept with the token.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 账号
    /// </summary>
    public class UserInfo
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public int StaffId { get; set; }
        public string StaffName { get; set; }
        public string ProductRight { get; set; }
        public string RepairRight { get; set; }
        /// <summary>
        /// Nullable, so an account that has no value here reads null rather than zero.
        /// </summary>
        public int? Extend { get; set; }
        /// <summary>
        /// The client's IP at login.
        /// </summary>
        public string ExtendEx { get; set; }
    }
}
