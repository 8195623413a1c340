// Stand-in for Plugin.Geolocator: the phone has a location service and it is on.
namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        /// <summary>Whether the phone's location service is on (the phone stand-in may turn it off).</summary>
        public bool IsGeolocationAvailable { get; set; } = true;
    }
}
