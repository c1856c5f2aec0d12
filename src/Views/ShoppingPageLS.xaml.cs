/*
 * Shows a shopping page for a programme and current day, bound to a ShoppingViewModel that keeps a
 * reference back to this page; leaving pops it from the modal stack without animation.
 */
using System;
using ZENRAREN.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingPageLS : ContentPage
    {
        public ShoppingPageLS(Programme programme, int jourCourant)
        {
            InitializeComponent();
            var vm = new ShoppingViewModel(programme, jourCourant);
            vm.shoppingPageLS = this;
            this.BindingContext = vm;
        }

        public async void OnBackPage( )
        {
            // Closes the top modal page of the application's main page, with animation off.
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true marks the back press as handled, so only the modal pop above runs.
            return true;
        }


    }
}
