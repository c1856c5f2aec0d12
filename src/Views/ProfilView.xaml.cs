/*
 * Shows a profile bound to a new ProfilViewModel and renders its BadgeItems as images built in
 * code, each running the item's AfficheBadge command when tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilView : ContentView
	{
		public ProfilView()
		{
			InitializeComponent();
			BindingContext = new ViewModels.ProfilViewModel();
            // Badges inherits the view-model set above as its context, so BadgeItems resolves on
            // ProfilViewModel.
            Badges.SetBinding(BindableLayout.ItemsSourceProperty, "BadgeItems");
            BindableLayout.SetItemTemplate(Badges, new DataTemplate(CreateBadgeTemplate));
		}

        private object CreateBadgeTemplate()
        {
            var tapGesture = new TapGestureRecognizer();
            // Each template call builds a fresh recognizer, and its path resolves against that
            // badge item, not the view-model.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "AfficheBadge");

            var image = new Image
            {
                WidthRequest = 90,
                HeightRequest = 90,
                Aspect = Aspect.AspectFit,
                Margin = 5,
                GestureRecognizers = { tapGesture },
            };
            image.SetBinding(Image.SourceProperty, "ImageSource");
            return image;
        }
	}
}
