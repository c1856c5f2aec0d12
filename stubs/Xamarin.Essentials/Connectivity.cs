// Stand-in for Xamarin.Essentials Connectivity, as InitialisationPage uses it:
// NetworkAccess is None when the device is offline (StandInSettings.Offline), else Internet.
namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => StandInSettings.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }
}
