/*
 * Shows a user-info page bound to a new InfosUserViewModel, without a navigation bar; BackPage
 * hides the loader on the main page chosen by App.landscapeMode, then pops this page from the
 * modal stack without animation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Http;
using ZENRAREN.Models;
using System.ComponentModel.DataAnnotations;
using ZENRAREN.FancyFrame.Extensions;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfosUserPage : ContentPage
    {
       
        public InfosUserPage()
        {
           
            InitializeComponent();
           
            BindingContext = new ViewModels.InfosUserViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        public async void BackPage()
        {
            if (App.landscapeMode)
                App.mainPageLS.HideLoader();
            else
                App.mainPage.HideLoader();
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
           
        }
       protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true suppresses the default back handling, so closing goes only through
            // BackPage.
            return true;
        }
    }
}
