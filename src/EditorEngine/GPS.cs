/*
 * Tracks the device's latitude and longitude: the constructor starts a GeoCoordinateWatcher, and
 * each PositionChanged event copies the new location into the two properties, which stay 0 until
 * the first event.
 */
using System.Device.Location;

namespace Mellero.Engine
{
    class GPS
    {
        GeoCoordinateWatcher geoCoordinateWatcher = new GeoCoordinateWatcher();

        internal double Latitude { get; private set; }
        internal double Longitude { get; private set; }

        internal GPS()
        {
            geoCoordinateWatcher.Start();
            geoCoordinateWatcher.PositionChanged += ChangedPosition;
        }

        void ChangedPosition(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            Latitude = e.Position.Location.Latitude;
            Longitude = e.Position.Location.Longitude;
        }
    }
}
