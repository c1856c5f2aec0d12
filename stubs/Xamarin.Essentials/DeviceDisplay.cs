// Stand-in for Xamarin.Essentials DeviceDisplay, as App.xaml.cs uses it: MainDisplayInfo
// (Width, Height, Density from StandInSettings) and KeepScreenOn (printed).
using System;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        static bool keepScreenOn;

        public static DisplayInfo MainDisplayInfo =>
            new DisplayInfo(StandInSettings.DisplayWidth, StandInSettings.DisplayHeight, StandInSettings.DisplayDensity);

        public static bool KeepScreenOn
        {
            get => keepScreenOn;
            set
            {
                keepScreenOn = value;
                Console.WriteLine("[device] keep screen on: " + (value ? "yes" : "no"));
            }
        }
    }

    /// <summary>
    /// Carries only Width, Height and Density, where the Xamarin.Essentials DisplayInfo also has
    /// Orientation, Rotation and RefreshRate.
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
