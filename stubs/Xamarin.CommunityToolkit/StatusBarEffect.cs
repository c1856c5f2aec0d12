// Stand-in for Xamarin.CommunityToolkit's StatusBarEffect, as the app's pages set it in XAML
// (xct:StatusBarEffect.Color, xct:StatusBarEffect.Style="LightContent"): the attached values are
// only kept; the status bar itself is the platform's.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class StatusBarEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(StatusBarEffect), Color.Default);

        public static readonly BindableProperty StyleProperty =
            BindableProperty.CreateAttached("Style", typeof(StatusBarStyle), typeof(StatusBarEffect), StatusBarStyle.Default);

        public static Color GetColor(BindableObject bindable) => (Color)bindable.GetValue(ColorProperty);

        public static void SetColor(BindableObject bindable, Color value) => bindable.SetValue(ColorProperty, value);

        public static StatusBarStyle GetStyle(BindableObject bindable) => (StatusBarStyle)bindable.GetValue(StyleProperty);

        public static void SetStyle(BindableObject bindable, StatusBarStyle value) => bindable.SetValue(StyleProperty, value);
    }

    public enum StatusBarStyle
    {
        Default,
        LightContent
    }
}
