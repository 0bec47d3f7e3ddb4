using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Key given to Md5Helper.DecryptString to decrypt the SqlPassword setting.
    /// </summary>
    public static class ConstKey
    {
        /// <summary>
        /// SQL账户秘钥
        /// </summary>
        public const string SqlPaswKey = "sqlPword";
    }
}
