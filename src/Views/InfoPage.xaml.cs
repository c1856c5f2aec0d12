/*
 * Code-behind for a modal page that binds a new InfoViewModel, hands it a reference to the page,
 * and closes itself by popping the modal stack.
 */
using System;
using ZENRAREN.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ZENRAREN.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {

        public InfoPage()
        {

            InitializeComponent();
            
            var viewModel = new InfoViewModel();
            BindingContext = viewModel;
            viewModel.infoPage = this;
        }
        public async void BackPage()
        {
            // Pops the top modal page without animation; callers cannot await this async void
            // method.
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }
        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true suppresses the platform's default back handling, leaving only the
            // modal pop.
            return true;
        }
    }

}
