/*
 * Binds a new MisesEnGardeViewModel and dismisses the page by popping the top modal page, also on
 * the hardware back button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisesEnGardePage : ContentPage
    {
        public MisesEnGardePage()
        {
            InitializeComponent();
            var viewModel = new MisesEnGardeViewModel();
            BindingContext = viewModel;
            // Gives the view model a reference back to this page.
            viewModel.misesEnGardePage = this;
        }
        public async void BackPage()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true cancels default back handling, leaving only the unanimated modal pop.
            return true;
        }
    }
}
