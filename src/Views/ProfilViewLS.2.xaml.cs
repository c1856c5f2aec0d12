using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilViewLS : ContentView
    {
        public ProfilViewLS()
        {
            InitializeComponent();

            BindingContext = new ProfilViewModel();

            // Badges is created by InitializeComponent, so the template is set only after it.
            BindableLayout.SetItemTemplate(Badges, CreateBadgeTemplate());
        }

        private static DataTemplate CreateBadgeTemplate()
        {
            // The factory runs once per item, giving each badge its own image and tap recognizer.
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    WidthRequest = 120,
                    HeightRequest = 120,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(10)
                };
                image.SetBinding(Image.SourceProperty, nameof(BadgeListItem.ImageSource));

                var tap = new TapGestureRecognizer();
                // Each item binds to its own BadgeListItem, so a tap runs that badge's
                // AfficheBadge.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BadgeListItem.AfficheBadge));
                image.GestureRecognizers.Add(tap);

                return image;
            });
        }
    }
}
