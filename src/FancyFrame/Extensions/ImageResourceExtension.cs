/*
 * Turns an embedded resource name from XAML into an ImageSource, looked up in the assembly that
 * defines this extension.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.FancyFrame.Extensions
{
    /// <summary>
    /// {local:ImageResource ZENRAREN.Images.logo-big.png} : une image embarquée dans l'app.
    /// </summary>
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no name given, the target property simply gets null.
            if (Source == null)
                return null;
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }
    }
}
