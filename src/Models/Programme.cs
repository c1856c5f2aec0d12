/*
 * Record whose day list and tags are Id arrays, with two read-only values derived from them and a
 * command that opens the start view for a given id. The constructor wires OpenProgramStart to
 * OnOpenProgramStart, so the command parameter must be an int. The handler picks the landscape or
 * portrait main page from App.landscapeMode and returns without doing anything if that page is not
 * set yet.
 */
using System;
using System.Windows.Input;
using ZENRAREN.Views;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Models
{
    public class Programme
    {
        public int Id { get; set; }
        public string Nom { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Image is appended as it stands with no extension, whereas Recette.ImagePath adds .jpg.
        /// </summary>
        public string ImagePath { get { return "https://www.vitalis.example/app/gestion/assets/uploads/images/resized/" + Image; } }
        public string Video { get; set; }
        public string Objectifs { get; set; }
        public int[] Jours { get; set; }
        /// <summary>
        /// Counts the Jours entries: 28 Ids give "28 jours"; reading it throws
        /// NullReferenceException while Jours is null.
        /// </summary>
        public string Duree { get { return Jours.Length + " jours"; } }
        public int[] Tags { get; set; }

        public ICommand OpenProgramStart { get; set; }

        public Programme()
        {
            OpenProgramStart = new Xamarin.Forms.Command<int>(OnOpenProgramStart);
        }

        private async void OnOpenProgramStart(int id)
        {
            if (App.landscapeMode)
            {
                if (App.mainPageLS == null)
                    return;

                await App.mainPageLS.ShowLoader(false);
                App.mainPageLS.OpenContent(new ProgrammeStartViewLS(id), 2, false, true, true, false);
            }
            else
            {
                if (App.mainPage == null)
                    return;

                await App.mainPage.ShowLoader(false);
                App.mainPage.OpenContent(new ProgrammeStartView(id), 2, false, true, true, false);
            }
        }
    }
}
