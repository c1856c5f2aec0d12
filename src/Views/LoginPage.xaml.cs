/*
 * Displays the login screen, binding it to a new LoginViewModel and blocking the hardware back
 * button from leaving the page.
 */
#pragma warning disable CS0105
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN;
using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame.Extensions;

#pragma warning restore CS0105
namespace ZENRAREN.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LoginPage : global::Xamarin.Forms.ContentPage {
        public LoginPage() {
            InitializeComponent();
            BindingContext = new LoginViewModel();
        }

        protected override bool OnBackButtonPressed() {
            // Returning true marks the press as handled, so Xamarin.Forms skips its default back
            // navigation.
            return true;
        }
    }
}
