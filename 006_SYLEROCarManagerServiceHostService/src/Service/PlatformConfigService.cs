using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class PlatformConfigService : IPlatformConfigService { }
}
