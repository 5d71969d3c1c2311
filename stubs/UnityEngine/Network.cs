// Stand-in for the Unity engine (UnityEngine): the legacy Network class (no master server or peers here).
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    public enum ConnectionTesterStatus
    {
        Error = -2,
        Undetermined = -1
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get; internal set; }
        public string externalIP { get; internal set; }
        public int externalPort { get; internal set; }
    }

    public static class Network
    {
        // This machine: its first IPv4 address on an interface that is up (loopback if none); with no
        // facilitator to ask, the external address is the same and no port is open.
        public static NetworkPlayer player
        {
            get
            {
                NetworkPlayer me = new NetworkPlayer();
                me.ipAddress = "127.0.0.1";
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (n.OperationalStatus != OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation a in n.GetIPProperties().UnicastAddresses)
                    {
                        if (a.Address.AddressFamily == AddressFamily.InterNetwork && me.ipAddress == "127.0.0.1")
                        {
                            me.ipAddress = a.Address.ToString();
                        }
                    }
                }
                me.externalIP = me.ipAddress;
                return me;
            }
        }

        // No connection-tester server exists here.
        public static ConnectionTesterStatus TestConnection()
        {
            return ConnectionTesterStatus.Error;
        }

        public static ConnectionTesterStatus TestConnectionNAT()
        {
            return ConnectionTesterStatus.Error;
        }

        // -1: not connected to that player.
        public static int GetAveragePing(NetworkPlayer target)
        {
            return -1;
        }
    }
}
