/*
 * The FTP connection settings of a server: host, port, user name and password, all held as
 * settable properties.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 服务器FTP配置
    /// </summary>
    public class FTPHostInfo
    {
        public int Id { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
    }
}
