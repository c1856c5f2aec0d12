/*
 * Creates the view model from a programme and current day, gives it a back-reference to this page,
 * and closes the page by popping the top modal page.
 */
using System;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingPage : ContentPage
    {
        public ShoppingPage(Programme programme, int jourCourant)
        {
            InitializeComponent();
            ShoppingViewModel shoppingViewModel = new ShoppingViewModel(programme, jourCourant);
            shoppingViewModel.shoppingPage = this;
            BindingContext = shoppingViewModel;
        }
        public async void OnBackPage()
        {
            // Pops without animation, so this page must be the top modal page on the main page's
            // navigation.
            await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true cancels the default back handling; the pop above runs without being
            // awaited.
            return true;
        }
    }
}
