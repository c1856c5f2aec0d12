// Stand-in for the device settings behind Xamarin.Essentials: what the phone would know
// (data folder, screen, network, camera). Set by the Device start (stubs/Device) from its options.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class StandInSettings
    {
        public static string DataDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zenraren-device");
        public static double DisplayWidth { get; set; } = 1080;
        public static double DisplayHeight { get; set; } = 1920;
        public static double DisplayDensity { get; set; } = 3;
        public static bool Offline { get; set; }
        public static string CameraFile { get; set; }
    }
}
