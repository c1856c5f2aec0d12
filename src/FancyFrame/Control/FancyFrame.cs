using Xamarin.Forms;
using ZENRAREN.FancyFrame.Extensions;

namespace ZENRAREN.FancyFrame.Control
{
    /// <summary>
    /// Un cadre aux coins arrondis un à un, avec bordure et image de fond. Le dessin revient au
    /// renderer de la plateforme. Il a le contenu, BorderColor et HasShadow d'un Frame, mais pas
    /// sa classe : le CornerRadius float de Frame masqué par celui-ci rendrait le XAML ambigu.
    /// </summary>
    public class FancyFrame : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(FancyFrame), default(CornerRadius));
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(FancyFrame), 0f);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(FancyFrame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(FancyFrame), true);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(FancyFrame));
        public static readonly BindableProperty VerticalAlignmentProperty = BindableProperty.Create(nameof(VerticalAlignment), typeof(BitmapAlignment), typeof(FancyFrame), BitmapAlignment.Center);
        public static readonly BindableProperty RedrawHackProperty = BindableProperty.Create(nameof(RedrawHack), typeof(bool), typeof(FancyFrame), false);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(FancyFrame), Color.Default);

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public float BorderThickness
        {
            get { return (float)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public BitmapAlignment VerticalAlignment
        {
            get { return (BitmapAlignment)GetValue(VerticalAlignmentProperty); }
            set { SetValue(VerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// Basculé par la vue pour forcer le renderer à redessiner l'image.
        /// </summary>
        public bool RedrawHack
        {
            get { return (bool)GetValue(RedrawHackProperty); }
            set { SetValue(RedrawHackProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
