/*
 * Login page bound to a new LoginViewModel, with a fixed-width form beside an image frame that
 * fills the remaining width; hardware back presses are ignored.
 */
using ZENRAREN.FancyFrame.Control;
using ZENRAREN.FancyFrame.Extensions;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPageLS : ContentPage
    {
        public LoginPageLS()
        {
			InitializeComponent();

			BindingContext = new LoginViewModel();

            NavigationPage.SetHasNavigationBar(this, false);

            LayoutFormulaire.WidthRequest = 300;

			MainLayout.SizeChanged += (sender, e) => {
				// Recomputed on every resize so the image fills the space beside the 300-wide
				// form; e.g. a 1000-wide layout gives a 700-wide image.
				ImageFrame.WidthRequest = MainLayout.Width - 300;
			};
			LayoutFormulaire.Padding = new Thickness(40, 60);
		}

		protected override bool OnBackButtonPressed()
		{
            // Returning true marks the press as handled, so the page is not popped.
            return true;
		}
	}
}
