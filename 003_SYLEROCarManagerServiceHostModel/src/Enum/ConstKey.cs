using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Holds a key name, not a secret value; the value is looked up under this name.
    /// </summary>
    public static class ConstKey
    {
        /// <summary>
        /// SQL账户秘钥
        /// </summary>
        public const string SqlPaswKey = "sqlPword";
    }
}
