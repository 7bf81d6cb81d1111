// Network interfaces of this machine that carry an IPv4 address (loopback included), in the system's order.
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SocketUtilities
{
    public static class HostInfos
    {
        #region Accessors

        // Names of the interfaces, as the interface settings list them: "name (address)".
        public static List<string> AdaptaterList
        {
            get
            {
                return GetAdaptaters().ConvertAll(adaptater => adaptater.Name + " (" + adaptater.Address + ")");
            }
        }

        #endregion

        #region Methods

        // IPv4 address of the interface at the given index of AdaptaterList.
        public static string GetIpV4CardAddresse(int adaptaterIndex)
        {
            return GetAdaptaters()[adaptaterIndex].Address;
        }

        private static List<(string Name, string Address)> GetAdaptaters()
        {
            List<(string, string)> adaptaters = new List<(string, string)>();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation addressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        adaptaters.Add((networkInterface.Name, addressInformation.Address.ToString()));
                        break;
                    }
                }
            }
            return adaptaters;
        }

        #endregion
    }
}
