/*
 * Declares two reads: the FTPHostInfo settings, and a VersionInfo chosen by an integer type.
 */
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ISystemConfigService
    {
        FTPHostInfo GetFTPHostInfo();
        VersionInfo GetVersionInfo(int type);
    }
}
