// Stand-in for the Xam.Plugin.Connectivity package (not served here): CrossConnectivity.Current
// and the IConnectivity members the app calls, answered from this machine's network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public delegate void ConnectivityTypeChangedEventHandler(object sender, ConnectivityTypeChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        /// <summary>True while a network interface other than loopback is up.</summary>
        bool IsConnected { get; }

        /// <summary>
        /// True when a TCP connection to host:port opens within msTimeout. A leading scheme
        /// ("https://") and anything after the host are dropped first.
        /// </summary>
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);

        /// <summary>Raised when IsConnected changes.</summary>
        event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>Raised when the kinds of the interfaces that are up change.</summary>
        event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new NetworkConnectivity();
    }

    /// <summary>
    /// Reads the interfaces on each IsConnected. While anyone listens to the events, the
    /// interfaces are looked at every two seconds and a change raises them (on a timer thread).
    /// </summary>
    internal class NetworkConnectivity : IConnectivity
    {
        const int PollMilliseconds = 2000;

        readonly object gate = new object();
        ConnectivityChangedEventHandler connectivityChanged;
        ConnectivityTypeChangedEventHandler connectivityTypeChanged;
        Timer timer;
        bool lastConnected;
        string lastTypes;

        public bool IsConnected => UpInterfaces().Any();

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (string.IsNullOrWhiteSpace(host))
                return false;
            host = Regex.Replace(host.Trim(), @"^[A-Za-z][A-Za-z0-9+.\-]*://", "");
            host = host.Split('/', '?', '#')[0];
            if (host.Length == 0)
                return false;

            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    if (await Task.WhenAny(connect, Task.Delay(msTimeout)).ConfigureAwait(false) != connect)
                        return false;
                    await connect.ConfigureAwait(false);
                    return client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged
        {
            add { lock (gate) { connectivityChanged += value; UpdateTimer(); } }
            remove { lock (gate) { connectivityChanged -= value; UpdateTimer(); } }
        }

        public event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged
        {
            add { lock (gate) { connectivityTypeChanged += value; UpdateTimer(); } }
            remove { lock (gate) { connectivityTypeChanged -= value; UpdateTimer(); } }
        }

        static NetworkInterface[] UpInterfaces()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .ToArray();
            }
            catch (NetworkInformationException)
            {
                return new NetworkInterface[0];
            }
        }

        static string Types(NetworkInterface[] up) =>
            string.Join(",", up.Select(n => n.NetworkInterfaceType.ToString()).Distinct().OrderBy(t => t));

        // Called under gate: runs the timer only while someone listens.
        void UpdateTimer()
        {
            bool listened = connectivityChanged != null || connectivityTypeChanged != null;
            if (listened && timer == null)
            {
                var up = UpInterfaces();
                lastConnected = up.Length > 0;
                lastTypes = Types(up);
                timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
            }
            else if (!listened && timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        void Poll()
        {
            var up = UpInterfaces();
            bool connected = up.Length > 0;
            string types = Types(up);
            ConnectivityChangedEventHandler changed = null;
            ConnectivityTypeChangedEventHandler typeChanged = null;
            lock (gate)
            {
                if (connected != lastConnected)
                    changed = connectivityChanged;
                if (types != lastTypes)
                    typeChanged = connectivityTypeChanged;
                lastConnected = connected;
                lastTypes = types;
            }
            // The handlers were copied, so one that unsubscribes while it runs changes nothing here.
            changed?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
            typeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs { IsConnected = connected });
        }
    }
}
