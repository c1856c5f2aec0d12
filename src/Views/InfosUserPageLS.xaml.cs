using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Services;
using ZENRAREN.ViewModels;
using Xamarin.Essentials;
using ZENRAREN.Models;
using Xamarin.CommunityToolkit.Extensions;
using System.Linq.Expressions;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfosUserPageLS : ContentPage
    {
        public InfosUserPageLS()
        {
            InitializeComponent();

            BindingContext = new ViewModels.InfosUserViewModel();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public async void BackPage()
        {
            App.mainPageLS.HideLoader();
            // The page sits on the modal stack; false skips the closing animation.
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true suppresses the default back handling, so only BackPage closes the
            // page.
            return true;
        }
    }
}
