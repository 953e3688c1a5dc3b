// Stands in for the Xam.Plugin.Geolocator package (namespaces Plugin.Geolocator and
// Plugin.Geolocator.Abstractions): only the members the app calls.
// The device's position is a plain value: MOBILETIME_POSITION="lat,lng" (invariant culture),
// 0,0 when unset; a test may set CrossGeolocator.DevicePosition, which raises PositionChanged.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public interface IGeolocator
    {
        event EventHandler<PositionEventArgs> PositionChanged;
        Task<Position> GetPositionAsync(TimeSpan timeout);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly DeviceGeolocator current = new DeviceGeolocator();
        static Position devicePosition;

        public static IGeolocator Current => current;

        /// <summary>The device's position: set by a test (raises PositionChanged), else MOBILETIME_POSITION, else 0,0.</summary>
        public static Position DevicePosition
        {
            get => devicePosition ?? FromEnvironment();
            set { devicePosition = value; current.Raise(value); }
        }

        static Position FromEnvironment()
        {
            var text = Environment.GetEnvironmentVariable("MOBILETIME_POSITION");
            if (string.IsNullOrWhiteSpace(text))
                return new Position { Latitude = 0, Longitude = 0 };
            var parts = text.Split(',');
            if (parts.Length != 2)
                throw new FormatException("MOBILETIME_POSITION must be \"lat,lng\", got \"" + text + "\"");
            return new Position
            {
                Latitude = double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture)
            };
        }

        class DeviceGeolocator : IGeolocator
        {
            public event EventHandler<PositionEventArgs> PositionChanged;

            public Task<Position> GetPositionAsync(TimeSpan timeout) => Task.FromResult(DevicePosition);

            internal void Raise(Position position) => PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }
    }
}
