using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SYLERO.CarManager.ServiceHost.Common.Helpers
{
    /// <summary>
    /// The notification socket. A client sends FF01 followed by its user id and is kept in
    /// Session.ConnectedClients; a second connection of the same user sends FF02 to the older one and
    /// closes it. Messages are written one per line.
    /// </summary>
    public class SocketServerHelper
    {
        private static readonly SocketServerHelper instance = new SocketServerHelper();
        private TcpListener listener;

        public static SocketServerHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Listens on every address of the port, as the Web API's self-host does, so that a client
        /// on this machine reaches it at 127.0.0.1 as well as at ip.
        /// </summary>
        public void StartSocket(string ip, int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            LogHelper.WriteLog(LogLevelEnum.Info, string.Format("socket {0}:{1}", ip, port));
            new Thread(() =>
            {
                while (true)
                {
                    Socket client = listener.AcceptSocket();
                    new Thread(() => Receive(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void SendMessage(string message, int clientId)
        {
            Socket client;
            if (!Session.Instance.ConnectedClients.TryGetValue(clientId, out client))
                return;
            try
            {
                client.Send(Encoding.UTF8.GetBytes(message + "\n"));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "通知客户端" + clientId + "失败", ex);
                Drop(clientId, client);
            }
        }

        private void Receive(Socket client)
        {
            var buffer = new byte[1024];
            int userId = 0;
            try
            {
                int read;
                while ((read = client.Receive(buffer)) > 0)
                {
                    foreach (string line in Encoding.UTF8.GetString(buffer, 0, read).Split('\n'))
                    {
                        string command = line.Trim();
                        int id;
                        if (command.StartsWith(TcpHeader.ConnectionState) && int.TryParse(command.Substring(TcpHeader.ConnectionState.Length), out id))
                        {
                            Register(id, client);
                            userId = id;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            Drop(userId, client);
        }

        private void Register(int userId, Socket client)
        {
            Socket older = null;
            Session.Instance.ConnectedClients.AddOrUpdate(userId, client, (id, old) => { older = old; return client; });
            if (older != null && older != client)
            {
                try
                {
                    older.Send(Encoding.UTF8.GetBytes(TcpHeader.OtherLogin + "\n"));
                    older.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                    // The older connection is gone already.
                }
                older.Close();
            }
        }

        private void Drop(int userId, Socket client)
        {
            ((ICollection<KeyValuePair<int, Socket>>)Session.Instance.ConnectedClients).Remove(new KeyValuePair<int, Socket>(userId, client));
            client.Close();
        }
    }
}
