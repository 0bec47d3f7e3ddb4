namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlatformConfigService { }
}
