/*
 * Builds the bindable state for one day of a programme. That state covers the day label and its
 * French date, an optional note, an optional workout session, and up to three recipes each for
 * breakfast, lunch, snack and dinner. The constructor reads the programme and its stored start and
 * end dates, picks the day to show, and starts a load. The previous/next commands move the day
 * index and load again. Each load reads the day from App.data, sets the display properties and
 * raises their change notifications by name. It also records the session and recipe ids that the
 * open commands later hand to the main page matching App.landscapeMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using System.Globalization;
using Xamarin.Forms;
using System.Windows.Input;
using ZENRAREN.Views;
using ZENRAREN.Models;

namespace ZENRAREN.ViewModels {
    class ProgrammeViewModel : BindableObject {

        private Programme programme { get; set; }
        /// <summary>
        /// Session id from the last load that found a session. OnOuvreSeance passes it on, and it
        /// is only overwritten when a loaded day has a session.
        /// </summary>
        private Int32 seanceId { get; set; } = 0;
        /// <summary>
        /// Zero-based index into programme.Jours of the day on screen. The previous/next handlers
        /// only move it while it stays between 0 and nbMaxJours - 1.
        /// </summary>
        private Int32 indexDuJour { get; set; } = -1;
        /// <summary>
        /// Recipe id per breakfast slot, 0 to 2, written by each load and read by OnOuvrePetitDej
        /// with the slot number it receives. The next three arrays do the same for lunch, snack and
        /// dinner.
        /// </summary>
        private Int32[] petitdejId { get; set; } = new Int32[3];
        private Int32[] dejId { get; set; } = new Int32[3];
        private Int32[] collationId { get; set; } = new Int32[3];
        private Int32[] dinerId { get; set; } = new Int32[3];
        public string _idStr;

        public string Titre { get; set; }
        public ImageSource Image { get; set; }
        public string TexteDebut { get; set; }
        public string TexteFin { get; set; }
        /// <summary>
        /// Number of days in the programme, taken from the length of programme.Jours.
        /// </summary>
        public int nbMaxJours { get; set; }
        private DateTime aujourdhui { get; set; }
        public string DateFr { get; set; }
        /// <summary>
        /// Days since the stored start date, counting the start day itself as 1. It is set once in
        /// the constructor, and every load uses it to turn the day index back into a calendar date.
        /// </summary>
        private double joursEcoules { get; set; }
        public string TexteJour { get; set; }

        /// <summary>
        /// Enable the previous and next day controls. Each load recomputes them from indexDuJour.
        /// </summary>
        public bool DecJour { get; set; }
        public bool IncJour { get; set; }

        public string Note { get; set; }
        public bool NoteVisible { get; set; }
        public bool SeanceVisible { get; set; }
        public bool PetitdejVisible { get; set; }
        public bool DejeunerVisible { get; set; }
        public bool CollationVisible { get; set; }
        public bool DinerVisible { get; set; }
        public string NomSeance { get; set; }
        public string NomPD1 { get; set; }
        public string NomPD2 { get; set; }
        public string NomPD3 { get; set; }
        public string NomDej1 { get; set; }
        public string NomDej2 { get; set; }
        public string NomDej3 { get; set; }
        public string NomCollation1 { get; set; }
        public string NomCollation2 { get; set; }
        public string NomCollation3 { get; set; }
        public string NomDiner1 { get; set; }
        public string NomDiner2 { get; set; }
        public string NomDiner3 { get; set; }

        /// <summary>
        /// For a filled slot exactly one flag of its Full/Light pair is true: Light when the
        /// recipe's Complement flag is set, Full otherwise. A slot without a recipe keeps both
        /// flags false.
        /// </summary>
        public Boolean PD1FullVisible { get; set; }
        public Boolean PD1LightVisible { get; set; }
        public Boolean PD2FullVisible { get; set; }
        public Boolean PD2LightVisible { get; set; }
        public Boolean PD3FullVisible { get; set; }
        public Boolean PD3LightVisible { get; set; }

        public Boolean Dej1FullVisible { get; set; }
        public Boolean Dej2FullVisible { get; set; }
        public Boolean Dej3FullVisible { get; set; }
        public Boolean Dej1LightVisible { get; set; }
        public Boolean Dej2LightVisible { get; set; }
        public Boolean Dej3LightVisible { get; set; }

        public Boolean Col1FullVisible { get; set; }
        public Boolean Col1LightVisible { get; set; }
        public Boolean Col2FullVisible { get; set; }
        public Boolean Col2LightVisible { get; set; }
        public Boolean Col3FullVisible { get; set; }
        public Boolean Col3LightVisible { get; set; }

        public Boolean Diner1FullVisible { get; set; }
        public Boolean Diner1LightVisible { get; set; }
        public Boolean Diner2FullVisible { get; set; }
        public Boolean Diner2LightVisible { get; set; }
        public Boolean Diner3FullVisible { get; set; }
        public Boolean Diner3LightVisible { get; set; }

        public ICommand JourPrec { get; set; }
        public ICommand JourSuiv { get; set; }
        public ICommand OuvreSeance { get; set; }
        public ICommand OuvrePetitDej { get; set; }
        public ICommand OuvreDej { get; set; }
        public ICommand OuvreCollation { get; set; }
        public ICommand OuvreDiner { get; set; }

        public ICommand BackPage { get; set; }
        public ICommand ErrorReport { get; set; }

        /// <summary>
        /// Runs _LoadContent on the main thread, so loads never overlap and its property
        /// notifications are raised from that thread.
        /// </summary>
        public async Task LoadContent() {

            await Device.InvokeOnMainThreadAsync(() => _LoadContent());
        }

        public ProgrammeViewModel(Int32 id, Boolean updateStart){
            
            // The programme comes from App.data by id. Its Jours array holds one day id per
            // programme day, in order.
            this.programme = App.data.Programme(id);
            this._idStr = id.ToString();
            this.Titre = programme.Nom;
            this.Image = programme.ImagePath;
            this.nbMaxJours = programme.Jours.Length;
            this.aujourdhui = DateTime.Today;
            // Both dates fall back to today when nothing is stored. The start day is then today
            // and the first day is shown.
            DateTime dateStart = Utils.GetData("ProgrammeDateDemarrage", this.aujourdhui);
            DateTime dateEnd = Utils.GetData("ProgrammeDateFin", this.aujourdhui);

            this.TexteDebut = dateStart.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("fr-FR"));
            this.TexteFin = dateEnd.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("fr-FR"));

            // Always true here, since the field starts at -1. The view therefore opens on today's
            // day of the programme, or on its last day once all its days have passed.
            if (this.indexDuJour < 0)
            {
                // on calcule le jour à montrer (jour actuel du programme)
                this.joursEcoules = (aujourdhui - dateStart).Days + 1;
                // Example: a start date 4 days ago gives joursEcoules 5 and index 4. With a 3-day
                // programme, the Min caps it at index 2, the last day.
                this.indexDuJour = Math.Min((Int32)this.joursEcoules -1, nbMaxJours - 1);
            }

            // Starts the first load, for the day chosen above.
            LoadContent();

            JourPrec = new Command(OnJourPrec);
            JourSuiv = new Command(OnJourSuiv);
            OuvreSeance = new Command(OnOuvreSeance);
            OuvrePetitDej = new Command<string>(OnOuvrePetitDej);
            OuvreDej = new Command<string>(OnOuvreDejeuner);
            OuvreCollation = new Command<string>(OnOuvreCollation);
            OuvreDiner = new Command<string>(OnOuvreDiner);
            BackPage = new Command(OnBackPage);
            ErrorReport = new Command(OnErrorReport);

            // Only when the caller passes true does this also call MontreInfosProgramme on the
            // shared start view model.
            if (updateStart == true) {
                App.programmeStartViewModel.MontreInfosProgramme(true);
            }
        }

        /// <summary>
        /// Fills every bound property for indexDuJour and raises a change notification for each by
        /// name, since these auto-properties raise none on their own. It runs through LoadContent,
        /// on the main thread.
        /// </summary>
        private void _LoadContent() {

            // afficher le jour correspondant
            this.DecJour = indexDuJour > 0;
            this.OnPropertyChanged("DecJour");
            this.IncJour = indexDuJour < nbMaxJours - 1;
            this.OnPropertyChanged("IncJour");

            Int32 numJour = indexDuJour + 1;
            TexteJour = string.Format("Jour {0}", numJour);
            this.OnPropertyChanged("TexteJour");
            // Turns the index back into a date: the shown day lies (indexDuJour - today's index)
            // days from today. Example: started 3 days ago, joursEcoules is 4 and today's index is
            // 3. Showing index 1 gives recul -2, so the date is two days before today, which is
            // the start date plus one day.
            Int32 indexAujourdhui = (Int32)this.joursEcoules - 1;
            Int32 recul = (indexDuJour - indexAujourdhui);
            DateTime day = aujourdhui.AddDays(recul);
            // Long French form: weekday name, day number and month name.
            DateFr = day.ToString("dddd d MMMM", CultureInfo.CreateSpecificCulture("fr-FR"));
            this.OnPropertyChanged("DateFr");

            // charger les infos correspondantes
            int jourId = programme.Jours[indexDuJour];
            Jour jour = App.data.Jour(jourId);

            // Only an empty string hides the note row.
            this.NoteVisible = jour.Note != "";
            this.Note = jour.Note;
            this.OnPropertyChanged("NoteVisible");
            this.OnPropertyChanged("Note");

            // A session id of 0 or less means the day has none. When the id is set but App.data
            // returns no session, the row is hidden again below.
            this.SeanceVisible = jour.Seance > 0;
            if (this.SeanceVisible){
                this.OnPropertyChanged("SeanceVisible");
                Seance seance = App.data.Seance(jour.Seance);
                if (seance != null){
                    // Integer division by 60 drops the remainder, e.g. 1830 gives 30.
                    Int32 seanceDuree = seance.Duree / 60;
                    // A coach id of 0 or less leaves the coach part of the label empty.
                    String seanceCoach = (seance.Coach > 0) ? App.data.Coach(seance.Coach).Nom : "";
                    if (seanceCoach.Contains(" ")) {
                        // Shortens the second word of the name to its initial, e.g. "First Last"
                        // becomes "First L.". A one-word name is kept as it is. The second word
                        // must be non-empty, or this throws.
                        string[] coachSplit = seanceCoach.Split(' ');
                        coachSplit[1] = coachSplit[1].Substring(0, 1) + ".";
                        seanceCoach = string.Join(" ", coachSplit);
                    }
                    // Example: session "Cardio", number 3, a one-word coach name "Coach" and
                    // duration 1800 give "Cardio #3 avec Coach (30 min)".
                    NomSeance = string.Format("{0} #{1} avec {2} ({3} min)", seance.Nom, seance.Numero, seanceCoach, seanceDuree);
                    this.OnPropertyChanged("NomSeance");
                    seanceId = jour.Seance;
                } else {
                    this.SeanceVisible = false;
                    this.OnPropertyChanged("SeanceVisible");
                }
            } else {
                this.OnPropertyChanged("SeanceVisible");
            }

            // All six breakfast flags are reset first, so slots this day leaves empty are not
            // shown with the previous day's values.
            this.PD1FullVisible = false;
            this.PD1LightVisible = false;
            this.PD2FullVisible = false;
            this.PD2LightVisible = false;
            this.PD3FullVisible = false;
            this.PD3LightVisible = false;

            // Gathers the breakfast recipes that are present, in slot order, skipping any id of 0
            // or less. For example, ids 12, 0 and 7 give a two-item list that fills NomPD1 and
            // NomPD2.
            List<Recette> petitsdej = new List<Recette>();
            if (jour.PetitDej > 0) {
                petitsdej.Add(App.data.Recette(jour.PetitDej));
            }
            if (jour.PetitDej2 > 0) {
                petitsdej.Add(App.data.Recette(jour.PetitDej2));
            }
            if (jour.PetitDej3 > 0) {
                petitsdej.Add(App.data.Recette(jour.PetitDej3));
            }
            // With no breakfast recipe, only PetitdejVisible is cleared and notified. The slot
            // flags were reset above but raise no notification on this path.
            if (petitsdej.Count > 0) {
                this.PetitdejVisible = true;
                this.OnPropertyChanged("PetitdejVisible");

                // Each recipe is fetched again by its Id. If any lookup or field access throws,
                // the remaining slots keep their reset values and the notifications after the try
                // still run.
                try {
                    Recette recette = App.data.Recette(petitsdej[0].Id);
                    this.NomPD1 = recette.Nom;
                    this.OnPropertyChanged("NomPD1");
                    this.petitdejId[0] = recette.Id;
                    this.PD1FullVisible = !recette.Complement;
                    this.PD1LightVisible = !(this.PD1FullVisible);

                    // The second and third slots are filled only when the list has that many
                    // entries.
                    if (petitsdej.Count > 1) {
                        recette = App.data.Recette(petitsdej[1].Id);
                        this.NomPD2 = recette.Nom;
                        this.OnPropertyChanged("NomPD2");
                        this.petitdejId[1] = recette.Id;
                        this.PD2FullVisible = !recette.Complement;
                        this.PD2LightVisible = !(this.PD2FullVisible);
                    }

                    if (petitsdej.Count > 2) {
                        recette = App.data.Recette(petitsdej[2].Id);
                        this.NomPD3 = recette.Nom;
                        this.OnPropertyChanged("NomPD3");
                        this.petitdejId[2] = recette.Id;
                        this.PD3FullVisible = !recette.Complement;
                        this.PD3LightVisible = !(this.PD3FullVisible);
                    }
                } catch (Exception error) { }

                // Raised after the try, so the view gets the final flag values whether or not a
                // lookup threw.
                this.OnPropertyChanged("PD1FullVisible");
                this.OnPropertyChanged("PD1LightVisible");
                this.OnPropertyChanged("PD2FullVisible");
                this.OnPropertyChanged("PD2LightVisible");
                this.OnPropertyChanged("PD3FullVisible");
                this.OnPropertyChanged("PD3LightVisible");
            } else {
                this.PetitdejVisible = false;
                this.OnPropertyChanged("PetitdejVisible");
            }

            // Lunch follows the same steps as breakfast: reset the flags, gather up to three
            // recipes, fill the slots in order, then notify.
            this.Dej1FullVisible = false;
            this.Dej1LightVisible = false;
            this.Dej2FullVisible = false;
            this.Dej2LightVisible = false;
            this.Dej3FullVisible = false;
            this.Dej3LightVisible = false;

            List<Recette> dejeuners = new List<Recette>();
            if (jour.Dejeuner > 0) {
                dejeuners.Add(App.data.Recette(jour.Dejeuner));
            }
            if (jour.Dejeuner2 > 0) {
                dejeuners.Add(App.data.Recette(jour.Dejeuner2));
            }
            if (jour.Dejeuner3 > 0) {
                dejeuners.Add(App.data.Recette(jour.Dejeuner3));
            }
            if (dejeuners.Count > 0) {
                this.DejeunerVisible = true;
                this.OnPropertyChanged("DejeunerVisible");

                try {
                    Recette recette = App.data.Recette(dejeuners[0].Id);
                    this.NomDej1 = recette.Nom;
                    this.OnPropertyChanged("NomDej1");
                    // The id that OnOuvreDejeuner opens for slot 0.
                    this.dejId[0] = recette.Id;
                    this.Dej1FullVisible = !recette.Complement;
                    this.Dej1LightVisible = !(this.Dej1FullVisible);

                    if (dejeuners.Count > 1) {
                        recette = App.data.Recette(dejeuners[1].Id);
                        this.NomDej2 = recette.Nom;
                        this.OnPropertyChanged("NomDej2");
                        this.dejId[1] = recette.Id;
                        this.Dej2FullVisible = !recette.Complement;
                        this.Dej2LightVisible = !(this.Dej2FullVisible);
                    }

                    if (dejeuners.Count > 2) {
                        recette = App.data.Recette(dejeuners[2].Id);
                        this.NomDej3 = recette.Nom;
                        this.OnPropertyChanged("NomDej3");
                        this.dejId[2] = recette.Id;
                        this.Dej3FullVisible = !recette.Complement;
                        this.Dej3LightVisible = !(this.Dej3FullVisible);
                    }
                } catch (Exception error) { }

                this.OnPropertyChanged("Dej1FullVisible");
                this.OnPropertyChanged("Dej1LightVisible");
                this.OnPropertyChanged("Dej2FullVisible");
                this.OnPropertyChanged("Dej2LightVisible");
                this.OnPropertyChanged("Dej3FullVisible");
                this.OnPropertyChanged("Dej3LightVisible");
            } else {
                this.DejeunerVisible = false;
                this.OnPropertyChanged("DejeunerVisible");
            }

            // Snacks use the same reset, gather and fill steps, writing into collationId and the
            // Col flags.
            this.Col1FullVisible = false;
            this.Col1LightVisible = false;
            this.Col2FullVisible = false;
            this.Col2LightVisible = false;
            this.Col3FullVisible = false;
            this.Col3LightVisible = false;

            List<Recette> collations = new List<Recette>();
            if (jour.Collation > 0) {
                collations.Add(App.data.Recette(jour.Collation));
            }
            if (jour.Collation2 > 0) {
                collations.Add(App.data.Recette(jour.Collation2));
            }
            if (jour.Collation3 > 0) {
                collations.Add(App.data.Recette(jour.Collation3));
            }
            if (collations.Count > 0) {
                this.CollationVisible = true;
                this.OnPropertyChanged("CollationVisible");

                try {
                    Recette recette = App.data.Recette(collations[0].Id);
                    this.NomCollation1 = recette.Nom;
                    this.OnPropertyChanged("NomCollation1");
                    this.collationId[0] = recette.Id;
                    this.Col1FullVisible = !recette.Complement;
                    this.Col1LightVisible = !(this.Col1FullVisible);

                    if (collations.Count > 1) {
                        recette = App.data.Recette(collations[1].Id);
                        this.NomCollation2 = recette.Nom;
                        this.OnPropertyChanged("NomCollation2");
                        this.collationId[1] = recette.Id;
                        this.Col2FullVisible = !recette.Complement;
                        this.Col2LightVisible = !(this.Col2FullVisible);
                    }

                    if (collations.Count > 2) {
                        recette = App.data.Recette(collations[2].Id);
                        this.NomCollation3 = recette.Nom;
                        this.OnPropertyChanged("NomCollation3");
                        this.collationId[2] = recette.Id;
                        this.Col3FullVisible = !recette.Complement;
                        this.Col3LightVisible = !(this.Col3FullVisible);
                    }
                } catch (Exception error) { }

                this.OnPropertyChanged("Col1FullVisible");
                this.OnPropertyChanged("Col1LightVisible");
                this.OnPropertyChanged("Col2FullVisible");
                this.OnPropertyChanged("Col2LightVisible");
                this.OnPropertyChanged("Col3FullVisible");
                this.OnPropertyChanged("Col3LightVisible");
            } else {
                this.CollationVisible = false;
                this.OnPropertyChanged("CollationVisible");
            }

            // Dinner is the last of the four meals and uses the same steps, writing into dinerId
            // and the Diner flags.
            this.Diner1FullVisible = false;
            this.Diner1LightVisible = false;
            this.Diner2FullVisible = false;
            this.Diner2LightVisible = false;
            this.Diner3FullVisible = false;
            this.Diner3LightVisible = false;

            List<Recette> diners = new List<Recette>();
            if (jour.Diner > 0) {
                diners.Add(App.data.Recette(jour.Diner));
            }
            if (jour.Diner2 > 0) {
                diners.Add(App.data.Recette(jour.Diner2));
            }
            if (jour.Diner3 > 0) {
                diners.Add(App.data.Recette(jour.Diner3));
            }

            if (diners.Count > 0) {
                this.DinerVisible = true;
                this.OnPropertyChanged("DinerVisible");

                try {
                    Recette recette = App.data.Recette(diners[0].Id);
                    this.NomDiner1 = recette.Nom;
                    this.OnPropertyChanged("NomDiner1");
                    this.dinerId[0] = recette.Id;
                    this.Diner1FullVisible = !recette.Complement;
                    this.Diner1LightVisible = !(this.Diner1FullVisible);

                    if (diners.Count > 1) {
                        recette = App.data.Recette(diners[1].Id);
                        this.NomDiner2 = recette.Nom;
                        this.OnPropertyChanged("NomDiner2");
                        this.dinerId[1] = recette.Id;
                        this.Diner2FullVisible = !recette.Complement;
                        this.Diner2LightVisible = !(this.Diner2FullVisible);
                    }

                    if (diners.Count > 2) {
                        recette = App.data.Recette(diners[2].Id);
                        this.NomDiner3 = recette.Nom;
                        this.OnPropertyChanged("NomDiner3");
                        this.dinerId[2] = recette.Id;
                        this.Diner3FullVisible = !recette.Complement;
                        this.Diner3LightVisible = !(this.Diner3FullVisible);
                    }
                } catch (Exception error) { }

                this.OnPropertyChanged("Diner1FullVisible");
                this.OnPropertyChanged("Diner1LightVisible");
                this.OnPropertyChanged("Diner2FullVisible");
                this.OnPropertyChanged("Diner2LightVisible");
                this.OnPropertyChanged("Diner3FullVisible");
                this.OnPropertyChanged("Diner3LightVisible");
            } else {
                this.DinerVisible = false;
                this.OnPropertyChanged("DinerVisible");
            }
        }

        /// <summary>
        /// Moves one day back and reloads. It does nothing on the first day, matching DecJour being
        /// false there.
        /// </summary>
        private async void OnJourPrec(){

            if (indexDuJour < 1) {
                return;
            }

            indexDuJour--;
            await LoadContent();
        }

        /// <summary>
        /// Moves one day forward and reloads. It does nothing on the last day (index nbMaxJours -
        /// 1), matching IncJour being false there.
        /// </summary>
        private async void OnJourSuiv(){

            if (indexDuJour >= nbMaxJours - 1){
                return;
            }

            indexDuJour++;
            await LoadContent();
        }

        /// <summary>
        /// Shows the loader on the main page for the current orientation, then opens the session
        /// with the id recorded by the last load.
        /// </summary>
        private async void OnOuvreSeance(){

            if (App.landscapeMode == true) {
                await App.mainPageLS.ShowLoader(false);
                App.mainPageLS.ShowSeanceSilently(seanceId);
            } else {
                await App.mainPage.ShowLoader(false);
                App.mainPage.ShowSeanceSilently(seanceId);
            }
        }

        /// <summary>
        /// The command parameter is the slot number as text, "0" to "2" for the three breakfast
        /// slots. Text that does not parse opens nothing, and a number outside that range makes the
        /// array access throw.
        /// </summary>
        private void OnOuvrePetitDej(string i){

            Int32 index;
            Boolean isNum = Int32.TryParse(i, out index);
            if (isNum == true) {
                Int32 recetteId = petitdejId[index];
                OuvreRecette(recetteId);
            }
        }

        /// <summary>
        /// Same as breakfast, but reading dejId.
        /// </summary>
        private void OnOuvreDejeuner(string i){

            Int32 index;
            Boolean isNum = Int32.TryParse(i, out index);
            if (isNum == true) {
                Int32 recetteId = dejId[index];
                OuvreRecette(recetteId);
            }
        }

        /// <summary>
        /// Same as breakfast, but reading collationId.
        /// </summary>
        private void OnOuvreCollation(string i){

            Int32 index;
            Boolean isNum = Int32.TryParse(i, out index);
            if (isNum == true) {
                Int32 recetteId = collationId[index];
                OuvreRecette(recetteId);
            }
        }

        /// <summary>
        /// Same as breakfast, but reading dinerId.
        /// </summary>
        private void OnOuvreDiner(string i){

            Int32 index;
            Boolean isNum = Int32.TryParse(i, out index);
            if (isNum == true) {
                Int32 recetteId = dinerId[index];
                OuvreRecette(recetteId);
            }
        }

        /// <summary>
        /// Shared by all four meal commands. It shows the loader, then opens the recipe on the main
        /// page for the current orientation.
        /// </summary>
        private async void OuvreRecette(Int32 recetteId){

            if (App.landscapeMode == true) {
                await App.mainPageLS.ShowLoader(false);
                App.mainPageLS.ShowRecetteSilently(recetteId);
            } else {
                await App.mainPage.ShowLoader(false);
                App.mainPage.ShowRecetteSilently(recetteId);
            }
        }

        private void OnErrorReport() {

            // Sends the day label followed by " programme" (e.g. "Jour 3 programme"), together
            // with the programme id and the title.
            Utils.SendErrorReport(this.TexteJour + " programme", _idStr, this.Titre);
        }

        /// <summary>
        /// Hands back navigation to the main page for the current orientation.
        /// </summary>
        private void OnBackPage(){

            if (App.landscapeMode == true) {
                App.mainPageLS.OnBackPage();
            } else {
                App.mainPage.OnBackPage();
            }
        }
    }
}
