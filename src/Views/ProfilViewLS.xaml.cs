/*
 * Profile view that binds itself to a new ProfilViewModel, renders each item of the Badges layout
 * as a tappable image, and on resize shows a scrollbar placeholder and sets the layout height to
 * the stored screen height.
 */
using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame.Control;
using ZENRAREN.FancyFrame;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilViewLS : ContentView
    {
        public ProfilViewLS()
        {
            InitializeComponent();

			BindingContext = new ProfilViewModel();

            // Each generated image takes its item as binding context, so the template's bindings
            // resolve by name against that badge item.
            BindableLayout.SetItemTemplate(Badges, CreateBadgeTemplate());
		}

        private static DataTemplate CreateBadgeTemplate()
        {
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
                // A tap runs the item's AfficheBadge command with no parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BadgeListItem.AfficheBadge));
                image.GestureRecognizers.Add(tap);

                return image;
            });
        }

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

            if (App.desktop)
            {
				ScrollbarPlaceholder.IsVisible = true;
			}

            // The placeholder follows App.desktop, while the height rule needs the Desktop idiom.
            if (Xamarin.Forms.Device.Idiom != Xamarin.Forms.TargetIdiom.Desktop) return;

			// A zero or negative height leaves the height request unchanged.
			if (App.screenHeight > 0)
			{
				MainLayout.HeightRequest = App.screenHeight;
			}
		}
    }
}
