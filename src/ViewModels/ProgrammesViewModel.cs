/*
 * Backs the programmes screen: the active programme's image, title, progress percentage and days
 * left, a motivation quote, and the list of other programmes. The constructor registers the
 * instance in App.programmesViewModel and reads the stored programme id and end date. It then
 * either shows the active programme, or clears the stored id and shows a random illustration.
 * UpdateContent lets other code switch the active programme and refreshes both the header and the
 * list. Each wrapped property raises its change notification when set.
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Windows.Input;
using ZENRAREN.Views;
using ZENRAREN.Models;

namespace ZENRAREN.ViewModels {
    public class ProgrammesViewModel : BindableObject
    {
        public ProgrammesViewLS programmesViewLS { get; set; }
        private int currentProgId { get; set; }
        /// <summary>
        /// Holds -1 when no programme is active. Otherwise it is the id whose item is left out of
        /// ProgrammeItems.
        /// </summary>
        public int CurrentProgId                {
            get { return currentProgId; }
            set {
                currentProgId = value;
                OnPropertyChanged("CurrentProgId");
            }
        }
        private bool programmeIsVisible { get;  set; }
        public bool ProgrammeIsVisible {
            get { return programmeIsVisible; }
            set {
                programmeIsVisible = value;
                OnPropertyChanged("ProgrammeIsVisible");
            }
        }
        private string phraseMotivation = "Ta sueur d'aujourd'hui, c'est ton sourire de demain";
        public string PhraseMotivation { 
            get { return phraseMotivation;  }
            set {
                phraseMotivation = value;
                OnPropertyChanged("PhraseMotivation");
            }
        }
        private bool illustrationIsVisible { get; set; }
        public bool IllustrationIsVisible {
            get { return illustrationIsVisible; }
            set {
                illustrationIsVisible = value;
                OnPropertyChanged("IllustrationIsVisible");
            }
        }
        public ImageSource ImageIllustration { get;  set; }
        private ImageSource imageProgramme { get; set; }
        public ImageSource ImageProgramme {
            get { return imageProgramme; }
            set {
                imageProgramme = value;
                OnPropertyChanged("ImageProgramme");
            }
        }
        private string titreProgramme { get; set; }
        public string TitreProgramme {
            get { return titreProgramme; }
            set {
                titreProgramme = value;
                OnPropertyChanged("TitreProgramme");
            }
        }
        private string textePourcentage { get; set; }
        public string TextePourcentage {
            get { return textePourcentage; }
            set {
                textePourcentage = value;
                OnPropertyChanged("TextePourcentage");
            }
        }
        private string texteFin { get; set; }
        public string TexteFin {
            get { return texteFin; }
            set {
                texteFin = value;
                OnPropertyChanged("TexteFin");
            }
        }
        private ObservableCollection<Programme> programmeItems { get; set; }
        public ObservableCollection<Programme> ProgrammeItems {
            get { return programmeItems; }
            set {
                programmeItems = value;
                OnPropertyChanged("ProgrammeItems");
            }
        }

        public ICommand TapCurrentProgram { get; set; }
        
        public int NbColonnes { get; set; } = 2;
        public double HauteurProgrammeItem { get; set; } = 160;
        public double FrameWidth { get; set; } = 450;

        public ProgrammesViewModel()
        {
            App.programmesViewModel = this;

            PhraseMotivation = Utils.GetData("PhraseMotivation", this.phraseMotivation, true);
            UpdatePhraseMotivation(PhraseMotivation);

            CurrentProgId = Utils.GetData("ProgrammeEnCours", 0);

            // check si le programme n'est pas encore actif
            DateTime today = DateTime.Today;
            DateTime endProg = Utils.GetData("ProgrammeDateFin", today);
            // A programme still counts as running on its end date; only an end date before today
            // finishes it. With no stored end date the fallback is today, so the programme is not
            // finished.
            bool isFinished = DateTime.Compare(endProg, today) < 0;

            if (isFinished == false && CurrentProgId > 0) {
                UpdateProgrammeEnCours(CurrentProgId);
            } else {
                CurrentProgId = -1;
                Utils.SetData("ProgrammeEnCours", 0);
                //choix d'une image au hasard
                int imgRand = App.random.Next(1, 3);

                // The name must match an embedded resource. For example, 2 gives
                // "ZENRAREN.Images.Illustrations.Programmes2.jpg".
                this.ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations.Programmes" + (imgRand).ToString() + ".jpg");
                this.IllustrationIsVisible = true;
                this.ProgrammeIsVisible = false;
            }
            
            UpdateListeProgrammes();
            TapCurrentProgram = new Command(OpenCurrentProgram);
        }

        public void UpdateContent(int progId) {
            
            UpdateProgrammeEnCours(progId);
            UpdateListeProgrammes();
        }

        private void UpdateProgrammeEnCours(int progId) {

            CurrentProgId = progId;
            Programme programme = App.data.Programme(progId);
            ImageProgramme = programme.ImagePath;
            TitreProgramme = programme.Nom;
            // calculte progress
            Int32 nbJours = programme.Jours.Length;
            DateTime today = DateTime.Today;
            DateTime startProg = Utils.GetData("ProgrammeDateDemarrage", today);
            Double joursEcoules = (today - startProg).Days + 1;
            // Example: a 28-day programme started 6 days ago gives joursEcoules 7, and 7 / 28 *
            // 100 = 25 is shown as "25%". Math.Round sends halves to the even number, so 12.5
            // gives 12.
            Double percentageEcoule = Math.Round((joursEcoules / nbJours) * 100);
            TextePourcentage = percentageEcoule.ToString() + "%";

            // Days after today: 28 - 7 = 21 gives "21 jours". Only values above 1 take the plural,
            // so 1 and 0 both end in " jour".
            Int32 joursRestants = (Int32)(nbJours - joursEcoules);
            string jourPluriel = (joursRestants > 1) ? " jours" : " jour";
            TexteFin = joursRestants.ToString() + jourPluriel;

            // on montre les datas
            this.IllustrationIsVisible = false;
            this.ProgrammeIsVisible = true;
        }

        public async void UpdateListeProgrammes() {

            // Rebuilt on each call from App.data.programme in the same order, so an index found in
            // that array points at the same item in the new collection.
            ProgrammeItems = new ObservableCollection<Programme>(App.data.programme);

            // remove current program from listview
            int index = Array.FindIndex(App.data.programme, (item => item.Id == CurrentProgId));
            // When no id matches, e.g. CurrentProgId -1, the full list is kept.
            if (index > -1) {
                ProgrammeItems.RemoveAt(index);
            }
        }

        /// <summary>
        /// Shows the loader, then opens the start view of the active programme in the main page for
        /// the current orientation.
        /// </summary>
        private async void OpenCurrentProgram() {

            if (App.landscapeMode == true) {
                await App.mainPageLS.ShowLoader(false);
                App.mainPageLS.OpenContent(new ProgrammeStartViewLS(this.CurrentProgId), 2, false, true, true);
            } else {
                await App.mainPage.ShowLoader(false);
                App.mainPage.OpenContent(new ProgrammeStartView(this.CurrentProgId), 2, false, true, true);
            }
        }

        public void UpdatePhraseMotivation(string phrase) {

            // Wraps the phrase in double quotes before it is shown.
            PhraseMotivation = "\"" + phrase + "\"";
            OnPropertyChanged("PhraseMotivation");
        }

    }
}
