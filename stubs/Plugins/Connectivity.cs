// Stands in for the Xam.Plugin.Connectivity package (namespaces Plugin.Connectivity and
// Plugin.Connectivity.Abstractions): only the members the app calls.
// The device is online unless MOBILETIME_OFFLINE=1; a test may set CrossConnectivity.DeviceConnected,
// which raises ConnectivityChanged when the value changes.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(bool isConnected) { IsConnected = isConnected; }
        public bool IsConnected { get; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly DeviceConnectivity current = new DeviceConnectivity();
        static bool? deviceConnected;

        public static IConnectivity Current => current;

        /// <summary>Whether the device is online: set by a test (raises ConnectivityChanged on a change), else not MOBILETIME_OFFLINE=1.</summary>
        public static bool DeviceConnected
        {
            get => deviceConnected ?? Environment.GetEnvironmentVariable("MOBILETIME_OFFLINE") != "1";
            set
            {
                bool changed = value != DeviceConnected;
                deviceConnected = value;
                if (changed)
                    current.Raise(value);
            }
        }

        class DeviceConnectivity : IConnectivity
        {
            public bool IsConnected => DeviceConnected;
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            internal void Raise(bool isConnected) => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(isConnected));
        }
    }
}
