/*
 * Backs the start page of one program: it shows the program's details and, when that program is
 * the one in progress, its progress. It can start the program or continue it, and on the last day
 * it records the program as finished and shows any badges earned. The shared state lives in Utils
 * storage under ProgrammeEnCours, ProgrammeDateDemarrage, ProgrammeDateFin, ProgrammesTerminesId
 * and Badges. Starting a program also refreshes App.programmesViewModel and App.profilViewModel.
 * Badge pages are shown one at a time through AfficheSucces and AfficheSuccesSuivant before the
 * program view finally opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
    public class ProgrammeStartViewModel : BindableObject
    {

        public int _id { get; set; }
        public string Titre { get; set; }
        public Xamarin.Forms.ImageSource Image
        {
            get; set;
        }
        public int nbJours { get; set; }
        public bool EnCours { get; set; }
        public bool NonDemarre { get; set; } = true;
        public string TextePourcentage { get; set; }
        public string TexteFin { get; set; }
        public string TexteDuree { get; set; }
        public string TexteObjectifs { get; set; }
        public bool programmeNonTermine { get; set; }
        public string nomProgrammeNonTermine { get; set; }
        public bool autreProgrammeEnCours { get; set; }
        /// <summary>
        /// Stays -1 until MontreInfosProgramme computes the remaining days; 0 means today is the
        /// last day.
        /// </summary>
        public int joursReste { get; set; } = -1;
        public double joursEcoules { get; set; }

        public ICommand BackPage { get; set; }
        public ICommand Continuer { get; set; }
        public ICommand Commencer { get; set; }
        public ICommand ListeCourses { get; set; }
        public ICommand ScrollObjectifs { get; set; }
        public ICommand ErrorReport { get; set; }

        private Programme programme;
        /// <summary>
        /// True while earned badges are being shown one after another.
        /// </summary>
        private bool showingSuccess;
        /// <summary>
        /// True when this program is not yet in the finished list, so that its completion is
        /// counted only once.
        /// </summary>
        private bool badgePossible;
        List<Badge> badgesGagnes = new List<Badge>();
        private int nbProgrammesTermines;

        /// <summary>
        /// Set by the view; OnScrollObjectifs needs it.
        /// </summary>
        public ProgrammeStartView programmeStartView;


        public ProgrammeStartViewModel(int id)
        {
            App.programmeStartViewModel = this;

            _id = id;

            programme = App.data.Programme(id);

            Titre = programme.Nom;
            Image = programme.ImagePath;
            TexteDuree = programme.Duree;
            TexteObjectifs = programme.Objectifs;

            // These three stored values describe whichever program is in progress, not necessarily
            // this one.
            int progEnCours = Utils.GetData("ProgrammeEnCours", 0);
            var today = DateTime.Today;
            DateTime dateDemarrage = Utils.GetData("ProgrammeDateDemarrage", today);
            DateTime dateFin = Utils.GetData("ProgrammeDateFin", today);
            // The end date is inclusive, so a program ending today still counts as unfinished;
            // with no stored end date, the default of today makes this true.
            programmeNonTermine = DateTime.Compare(dateFin, today) >= 0;
            nbJours = programme.Jours.Length;

            if (progEnCours == id) {
                // Inclusive count, so the start day gives 1.
                joursEcoules = (today - dateDemarrage).Days + 1;
                if (programmeNonTermine) {
                    MontreInfosProgramme();
                } else {
                    // Le programme est terminé, on n'affiche rien et on retourne au début          
                    Utils.SetData("ProgrammeEnCours", 0);
                }
            } else {
                if (progEnCours > 0) {
                    autreProgrammeEnCours = true;
                    nomProgrammeNonTermine = App.data.Programme(progEnCours).Nom;
                }
            }

            // Check badges éventuels
            string pTerminesList = Utils.GetData("ProgrammesTerminesId", "");
            List<string> programmesTermines = new List<string>();
            // A saved list such as ",4,9" splits with an empty first entry, which is removed next;
            // ids are compared as exact strings, so "4" does not match "14".
            programmesTermines = pTerminesList.Split(new char[] { ',' }).ToList();
            // Supprimer l'entrée vide
            programmesTermines.Remove("");
            nbProgrammesTermines = programmesTermines.Count;
            badgePossible = !programmesTermines.Contains(id.ToString());

            Continuer = new Command(OnContinuerProgramme);
            Commencer = new Command(OnCommencerProgramme);
            ListeCourses = new Command(OnCartList);
            ScrollObjectifs = new Command(OnScrollObjectifs);
            BackPage = new Command(OnBackPage);
            ErrorReport = new Command(OnErrorReport);
        }


        /// <summary>
        /// wait adds a one-second pause before updating. Example: day 7 of a 28-day program gives 7
        /// / 28 * 100 = 25%, joursReste 21 and "21 jours"; day 28 gives 100%, 0 and "0 jour".
        /// </summary>
        public async void MontreInfosProgramme(bool wait = false)
        {
            if (wait) {
                await Task.Delay(1000);
            }
            EnCours = true;
            NonDemarre = false;
            var pct = Math.Round(joursEcoules / nbJours * 100);
            TextePourcentage = pct.ToString() + "%";
            joursReste = (int)(nbJours - joursEcoules);
            var jourText = (joursReste > 1) ? " jours" : " jour";
            TexteFin = joursReste.ToString() + jourText;
            OnPropertyChanged("EnCours");
            OnPropertyChanged("NonDemarre");
            OnPropertyChanged("TextePourcentage");
            OnPropertyChanged("TexteFin");
        }


        private async void OnContinuerProgramme()
        {
            // Completion is checked only on the last day, and only if this program was never
            // recorded as finished; otherwise the program simply opens.
            if (joursReste == 0 && badgePossible) {
                CheckSucces();
            } else {
                OuvreProgramme();
            }
        }


        private async void OnCommencerProgramme()
        {
            // Confirmation is asked only when another program is stored and the stored end date
            // has not passed; answering "Non" changes nothing.
            if (autreProgrammeEnCours && programmeNonTermine) {
                bool response;
                if (App.landscapeMode) {
                    response = await App.mainPageLS.DisplayAlert("Attention", "Vous avez déjà un programme en cours.\n\nSouhaitez-vous abandonner \n* " + nomProgrammeNonTermine + "\npour passer à ce nouveau programme ?", "Oui", "Non");
                } else {
                    response = await App.mainPage.DisplayAlert("Attention", "Vous avez déjà un programme en cours.\n\nSouhaitez-vous abandonner \n* " + nomProgrammeNonTermine + "\npour passer à ce nouveau programme ?", "Oui", "Non");
                }

                if (response) {
                    LancerNouveauProgramme();
                } else {
                    return;
                }
            } else {
                LancerNouveauProgramme();
            }
        }


        /// <summary>
        /// This method shows the loader itself, which is why it opens the program with showLoader
        /// false.
        /// </summary>
        private async void LancerNouveauProgramme()
        {
            if (App.landscapeMode) {
                await App.mainPageLS.ShowLoader(false);
            } else {
                await App.mainPage.ShowLoader(false);
            }
            Utils.SetData("ProgrammeEnCours", _id);
            var today = DateTime.Today;
            Utils.SetData("ProgrammeDateDemarrage", today);

            // The end date is start plus nbJours - 1, so a 28-day program started on the 1st ends
            // on the 28th, matching the inclusive day count.
            var dateFin = today.AddDays(nbJours - 1);
            Utils.SetData("ProgrammeDateFin", dateFin);

            // Both other view models receive the new id directly rather than reading it back from
            // storage.
            App.programmesViewModel.UpdateContent(_id);
            App.profilViewModel.UpdateProgrammeEnCours(_id);
            OuvreProgramme(false);
        }


        private async void OuvreProgramme(bool showLoader = true)
        {
            if (App.landscapeMode) {
                if (showLoader) {
                    await App.mainPageLS.ShowLoader(false);
                }
                App.mainPageLS.OpenContent(new ProgrammeViewLS(_id, true), 2, false, true, true);
            } else {
                if (showLoader) {
                    await App.mainPage.ShowLoader(false);
                }
                App.mainPage.OpenContent(new ProgrammeView(_id, true), 2, false, true, true);
            }
        }


        /// <summary>
        /// badgePossible is cleared first, so a second tap does not count the same program twice.
        /// </summary>
        private void CheckSucces()
        {
            badgePossible = false;
            string badges = Utils.GetData("Badges", "");
            List<string> badgesList = new List<string>();
            badgesList = badges.Split(new char[] { ',' }).ToList();
            // Supprimer l'entrée vide
            badgesList.Remove("");

            string id;

            // Sauvegarder l'id du programme comme terminé
            string pTerminesList = Utils.GetData("ProgrammesTerminesId", "");
            // Appending with a leading comma gives ",4" for a first program; readers strip the
            // empty entry with Remove("").
            pTerminesList = pTerminesList + "," + _id.ToString();
            Utils.SetData("ProgrammesTerminesId", pTerminesList);
            nbProgrammesTermines++;

            // Check les badges liés au nombre de programmes terminés
            Utils.Print(string.Format("nb programmes terminés {0}", nbProgrammesTermines));

            // Fetches the badges whose condition matches the new finished-program count; badges
            // already in the saved list are skipped, and new ids are appended with the same
            // leading comma.
            List<Badge> programmesBadges = App.succes.TesteSucces(new BadgeCondition(ConditionType.NombreProgrammes, nbProgrammesTermines));
            if (programmesBadges.Count > 0) {
                foreach (var pb in programmesBadges) {
                    id = pb.id.ToString();
                    if (!badgesList.Contains(id)) {
                        badgesGagnes.Add(pb);
                        badges = badges + "," + id;
                        Utils.Print("Badge débloqué : " + pb.titre);
                    } else {
                        Utils.Print("Badge " + pb.titre + " déjà acquis");
                    }
                }
            }

            // Only new badges trigger a save, a profile badge refresh and the badge display chain;
            // otherwise the program opens straight away.
            if (badgesGagnes.Count > 0) {
                Utils.SetData("Badges", badges);
                App.profilViewModel.UpdateBadges();
                showingSuccess = true;
                AfficheSuccesSuivant();
            } else {
                OuvreProgramme();
            }
        }


        /// <summary>
        /// Shows the first pending badge and removes it from the list after the modal push
        /// completes; the page receives this view model.
        /// </summary>
        private async void AfficheSucces()
        {
            if (App.landscapeMode) {
                var badgePage = new BadgePageLS(badgesGagnes[0], true, null, this);
                await Application.Current.MainPage.Navigation.PushModalAsync(badgePage, false);
            } else {
                var badgePage = new BadgePage(badgesGagnes[0], true, null, this);
                await Application.Current.MainPage.Navigation.PushModalAsync(badgePage, false);
            }
            badgesGagnes.RemoveAt(0);
        }


        /// <summary>
        /// Continues the badge chain: while showingSuccess holds, it shows the next badge, and once
        /// the list is empty it clears the flag and opens the program; outside a chain, it just
        /// opens the program.
        /// </summary>
        public void AfficheSuccesSuivant()
        {
            Utils.Print(string.Format("showingSuccess {0}", showingSuccess));
            Utils.Print(string.Format("Badges gagnes {0}", badgesGagnes.Count));
            if (showingSuccess) {
                if (badgesGagnes.Count > 0) {
                    AfficheSucces();
                } else {
                    showingSuccess = false;
                    OuvreProgramme();
                }
            } else {
                OuvreProgramme();
            }
        }


        private async void OnCartList()
        {
            if (App.landscapeMode) {
                await App.mainPageLS.ShowLoader(false);
                // The day count is truncated to int, and it is 0 when this program is not in
                // progress, because joursEcoules is only set in that case.
                await Application.Current.MainPage.Navigation.PushModalAsync(new ShoppingPageLS(programme, (int)joursEcoules), false);
                App.mainPageLS.HideLoader();
            } else {
                await App.mainPage.ShowLoader(false);
                await Application.Current.MainPage.Navigation.PushModalAsync(new ShoppingPage(programme, (int)joursEcoules), false);
                App.mainPage.HideLoader();
            }
        }


        private void OnScrollObjectifs()
        {
            programmeStartView.ScrollToInfos();
        }


        private void OnErrorReport()
        {
            Utils.SendErrorReport("programme", _id.ToString(), Titre);
        }


        /// <summary>
        /// Back navigation is delegated to the main page of the current orientation.
        /// </summary>
        private void OnBackPage()
        {
            if (App.landscapeMode) {
                App.mainPageLS.OnBackPage();
            } else {
                App.mainPage.OnBackPage();
            }
        }
    }
}
