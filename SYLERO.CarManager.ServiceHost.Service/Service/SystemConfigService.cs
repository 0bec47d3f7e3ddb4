using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class SystemConfigService : ISystemConfigService
    {
        /// <summary>
        /// The FTP server that clients put files on.
        /// </summary>
        public FTPHostInfo GetFTPHostInfo()
        {
            return DbHelper.QueryFirst<FTPHostInfo>("SELECT * FROM FTPHostInfo ORDER BY Id DESC");
        }

        /// <summary>
        /// The newest client version of a kind of client.
        /// </summary>
        public VersionInfo GetVersionInfo(int type)
        {
            return DbHelper.QueryFirst<VersionInfo>("SELECT * FROM VersionInfo WHERE Type = @Type ORDER BY Id DESC", new { Type = type });
        }
    }
}
