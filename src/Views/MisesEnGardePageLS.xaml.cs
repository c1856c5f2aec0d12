/*
 * Code-behind for a page that binds to a new view model holding a reference back to the page, and
 * closes the page as a modal on back press.
 */
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisesEnGardePageLS : ContentPage
    {
        public MisesEnGardePageLS()
        {
            InitializeComponent();

            MisesEnGardeViewModel VM = new MisesEnGardeViewModel();
            VM.misesEnGardePageLS = this;

            BindingContext = VM;
        }

        public async void BackPage()
        {
            // Pops the top modal page from the main page's navigation stack, with animation turned
            // off.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true marks the back press as handled, so the default back navigation does
            // not also run.
            return true;
        }
    }
}
