using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Common
{
    /// <summary>
    /// The host's shared state: the login tokens, the caches loaded at start-up and the connected
    /// notification clients.
    /// </summary>
    public class Session
    {
        private static readonly Session instance = new Session();
        private readonly ConcurrentDictionary<string, int> tokens = new ConcurrentDictionary<string, int>();

        public static Session Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The HASP dongle is required.
        /// </summary>
        public bool IsUseDog
        {
            get { return true; }
        }

        public List<StaffInfo> AllStaffInfos { get; set; }
        public List<CustomerInfo> AllCustomerInfos { get; set; }
        public List<FactoryInfo> AllFactoryInfos { get; set; }
        public List<DeviceType> AllDeviceTypes { get; set; }
        public List<ProjectManagement> AllProjectInfos { get; set; }

        /// <summary>
        /// Connected notification clients by user id.
        /// </summary>
        public ConcurrentDictionary<int, Socket> ConnectedClients { get; } = new ConcurrentDictionary<int, Socket>();

        /// <summary>
        /// Makes a token for a user who has logged in.
        /// </summary>
        public string CreateToken(UserInfo user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user.Id;
            return token;
        }

        /// <summary>
        /// True when the token was made by CreateToken.
        /// </summary>
        public bool CheckeToken(string token)
        {
            return !string.IsNullOrEmpty(token) && tokens.ContainsKey(token);
        }
    }
}
