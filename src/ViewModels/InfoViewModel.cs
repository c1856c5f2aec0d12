/*
 * A bindable view model for an information page whose commands are each bound in the constructor
 * to a handler. One pushes a warnings page modally, one opens a web page through Utils.OpenURL,
 * three start a contact message to a fixed address through Utils.MessageContact, and one leaves
 * the page. App.landscapeMode picks the landscape (LS) or portrait page variant both when pushing
 * and when going back.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
    class InfoViewModel : BindableObject
    {
        /// <summary>
        /// OnBackPage calls BackPage on this or on infoPageLS without a null check, so the creator
        /// must set the one matching the current orientation.
        /// </summary>
        public InfoPage infoPage { get; set; }
        public InfoPageLS infoPageLS { get; set; }

        #region Command
        public ICommand MisesEnGarde { get; set; }
        public ICommand Confidentialite { get; set; }
        public ICommand ContactBRANOREX { get; set; }
        public ICommand ContactDalretix { get; set; }
        public ICommand ContactVallalor { get; set; }
        public ICommand BackPage { get; set; }
        #endregion


        public InfoViewModel()
        {
            #region Command
            MisesEnGarde = new Command(OnMisesEnGarde);
            Confidentialite = new Command(OnConfidentialite);
            ContactBRANOREX = new Command(OnContactBRANOREX);
            ContactDalretix = new Command(OnContactDalretix);
            ContactVallalor = new Command(OnContactVallalor);
            BackPage = new Command(OnBackPage);
            #endregion
        }

        async void OnMisesEnGarde()
        {
            // Animation is off (false) for the push, and App.landscapeMode is read at the moment
            // the command runs.
            if (App.landscapeMode)
                await Application.Current.MainPage.Navigation.PushModalAsync(new MisesEnGardePageLS(), false);
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new MisesEnGardePage(), false);
        }

        async void OnConfidentialite()
        {
            Utils.OpenURL("https://www.fitness-club.example/mentions-legales");
        }

        async void OnContactBRANOREX()
        {
            Utils.MessageContact("contact@fitness-club.example");
        }

        async void OnContactDalretix()
        {
            Utils.MessageContact("dev@app-studio.example");
        }

        async void OnContactVallalor()
        {
            Utils.MessageContact("contact@web-agency.example");
        }

        async void OnBackPage()
        {
            if (App.landscapeMode)
                infoPageLS.BackPage();
            else
                infoPage.BackPage();
        }
    }
}
