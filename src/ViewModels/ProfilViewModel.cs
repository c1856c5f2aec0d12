/*
 * Feeds the profile tab: on construction it registers as App.profilViewModel and loads the stored
 * pseudo, height, weight and portrait. It also derives the BMI and weight change, reads the
 * month's stats, resolves today's program day and session, builds the badge list and reports the
 * last connection. Most values come from Utils.GetData, and several are copied into App.user,
 * which CalculIMC and UpdatePoids then read. Other view models call UpdateProgrammeEnCours and
 * UpdateBadges to refresh it, and its commands open the current program or session, the profile
 * editor or an error report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;

using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
    public class ProfilViewModel : BindableObject
    {
        // --------- Déclaration des propriétés --------------

        // Photo de profil
        public Xamarin.Forms.ImageSource ImageProfil { get; set; }
        public int ProfilRotation { get; set; }

        // Infos user
        public string NomUtilisateur
        {
            get { return nomUtilisateur; }
            set
            {
                nomUtilisateur = value;
                OnPropertyChanged("NomUtilisateur");
            }
        }

        public string TailleTexte
        {
            get { return tailleTexte; }
            set
            {
                tailleTexte = value;
                OnPropertyChanged("TailleTexte");
            }
        }
        public string PoidsTexte
        {
            get { return poidsTexte; }
            set
            {
                poidsTexte = value;
                OnPropertyChanged("PoidsTexte");
            }
        }
        public string IMCTexte
        {
            get { return imc; }
            set
            {
                imc = value;
                OnPropertyChanged("IMCTexte");
            }
        }
        public string VariationPoids { get; set; } = "0";
        public Color IMCColor { get; set; } = Color.Green;

        // Stats du mois
        public string NbCalories { get; set; }
        public string NbSeances { get; set; }

        // Illustration du bouton programme
        public string ProgrammeTexte { get; set; }
        public Color ProgrammeTexteColor { get; set; }
        public TextTransform ProgrammeTexteTransform { get; set; }
        public int programmeId { get; set; }

        // Illustration du bouton séance
        public string SeanceTexte { get; set; }
        public Color SeanceTexteColor { get; set; }
        public TextTransform SeanceTexteTransform { get; set; }
        public int seanceId { get; set; }
        public Xamarin.Forms.ImageSource ImageIllustration
        {
            get; set;
        }
        public bool NoBadge { get; set; }
        public ObservableCollection<BadgeListItem> BadgeItems { get; set; }

        // Abonnement
        public bool AbonnementVisible { get; set; }

        // Commandes utilisateur
        public ICommand EditProfil { get; set; }
        public ICommand Subscribe { get; set; }
        public ICommand OuvreProgramme { get; set; }
        public ICommand OuvreSeance { get; set; }
        public ICommand ErrorReport { get; set; }

        // --------- Déclaration des variables --------------

        private string nomUtilisateur = "Membre BRANOREX";
        private string tailleTexte = "taille nc";
        private string poidsTexte = "poids nc";
        private string imc = "-";



        public ProfilViewModel()
        {
            App.profilViewModel = this;

            // Illustration au hasard
            int rdm = App.random.Next(1, 4);
            // Next(1, 4) excludes its upper bound, so one of three illustrations, Profil1 to
            // Profil3, is chosen.
            ImageIllustration = ImageSource.FromResource(string.Format("ZENRAREN.Images.Illustrations.Profil{0}.jpg", rdm));

            // Only "essai" users see the subscription block.
            AbonnementVisible = (App.user.Statut == "essai");

            // Infos sur l'utilisateur            
            UpdateUserInfos(true);

            // Stats perso
            UpdateStats();

            // UpdateProgrammeEnCours also fills the session fields through UpdateSeanceDuJour, so
            // no separate call is needed.
            UpdateProgrammeEnCours();

            UpdateBadges();

            // The constructor does not wait for this network call, since the method is async void.
            UpdateLastConnection();

            OuvreProgramme = new Command(OnOuvreProgramme);
            OuvreSeance = new Command(OnOuvreSeance);
            EditProfil = new Command(OnEditProfil);
            ErrorReport = new Command(OnErrorReport);
        }


        /// <summary>
        /// Stored values take precedence over App.user and are copied back into it; the user fields
        /// must be set before UpdatePoids and CalculIMC, which read App.user rather than the local
        /// values.
        /// </summary>
        public void UpdateUserInfos(bool updatePortrait = false)
        {
            NomUtilisateur = Utils.GetData("Pseudo", App.user.Pseudo, false);
            App.user.Pseudo = NomUtilisateur;

            int taille = Utils.GetData("Taille", 0, false);
            App.user.Taille = taille;
            // A missing or zero height shows the placeholder: 0 gives "taille nc" and 172 gives
            // "172 cm".
            TailleTexte = taille > 0 ? string.Format("{0} cm", taille) : "taille nc";

            float poids = Utils.GetData("Poids", 0f, false);
            App.user.Poids = poids;
            // UpdatePoids overwrites this text right after with a one-decimal format when the
            // weight is positive.
            PoidsTexte = poids > 0f ? string.Format("{0} kg", poids) : "poids nc";
            UpdatePoids();
            CalculIMC();
            
            if (updatePortrait) {
                string img = Utils.GetData("Portrait", "");
                UpdateUserImage(img);
            }
        }


        /// <summary>
        /// The raw path is stored in App.user.Image even when empty, while the display falls back
        /// to App.defaultUserImage; rotation is only ever set to 90 here, never reset.
        /// </summary>
        public void UpdateUserImage(string img)
        {
            if (string.IsNullOrEmpty(img)) {
                ImageProfil = App.defaultUserImage;
            } else {
                ImageProfil = img;
            }
            OnPropertyChanged("ImageProfil");
            App.user.Image = img;

            bool rotation = Utils.GetData("PortraitRotation", false);
            if (rotation) {
                ProfilRotation = 90;
                OnPropertyChanged("ProfilRotation");
            }
        }
        

        /// <summary>
        /// Does nothing unless both height and weight are positive, so IMCTexte keeps "-" and
        /// IMCColor keeps green until both are known.
        /// </summary>
        private void CalculIMC()
        {
            if (App.user.Taille <= 0 || App.user.Poids <= 0f) {
                return;
            }

            // Height is stored in centimetres; for example, 175 cm and 70 kg give 70 / (1.75 *
            // 1.75) = 22.86, which is green and shown as 22.9.
            float taille = App.user.Taille / 100f;
            // IMC
            double imc = App.user.Poids / (taille * taille);
            // Ranges: 18.5 to 25 inclusive is green, above 25 is red and below 18.5 is deep sky
            // blue; the color is picked from the unrounded value.
            if (imc >= 18.5 && imc <= 25) {
                IMCColor = Color.Green;
            } else if (imc > 25) {
                IMCColor = Color.Red;
            } else {
                IMCColor = Color.DeepSkyBlue;
            }
            OnPropertyChanged("IMCColor");

            imc = Math.Round(imc, 1);
            IMCTexte = string.Format("{0}", imc);
            // string.Format uses the current culture, so the stored IMC text may use a comma as
            // its decimal separator.
            Utils.SetData("IMC", IMCTexte, false);
        }


        /// <summary>
        /// Missing counters read as 0, so a new user shows 0 calories and 0 sessions.
        /// </summary>
        public void UpdateStats()
        {
            int calories = Utils.GetData("CaloriesDuMois", 0);
            NbCalories = calories.ToString();
            OnPropertyChanged("NbCalories");

            int seances = Utils.GetData("SeancesDuMois", 0);
            NbSeances = seances.ToString();
            OnPropertyChanged("NbSeances");

        }


        /// <summary>
        /// Only runs for a positive weight; otherwise VariationPoids keeps its earlier value, which
        /// is "0" at first.
        /// </summary>
        private void UpdatePoids()
        {
            if (App.user.Poids > 0f) {
                // The 0.# format keeps at most one decimal and drops a trailing zero, so 70f gives
                // "70" and 72.4f gives "72.4".
                string poids = string.Format("{0:0.#}", App.user.Poids);
                PoidsTexte = poids + " kg";

                // Variation du dernier mois
                float variationPoids = Utils.GetData("VariationPoids", 0f, false);
                string variation = "";
                // Only a gain needs an explicit sign, since negative values already format with a
                // minus: 2 gives "+2", -1.5 gives "-1.5" and 0 gives "0".
                if (variationPoids > 0f) {
                    variation += "+";
                }
                variation += string.Format("{0:0.#}", variationPoids);
                VariationPoids = variation;
                OnPropertyChanged("VariationPoids");
            }
        }


        /// <summary>
        /// A positive progId, as passed right after a program is started, takes precedence over the
        /// stored ProgrammeEnCours.
        /// </summary>
        public void UpdateProgrammeEnCours(int progId = 0)
        {
            int progEnCours = progId > 0 ? progId : Utils.GetData("ProgrammeEnCours", 0, false);
            programmeId = progEnCours;
            // Reset first so that a finished program, a day without a session, or no program at
            // all each end with no session of the day.
            seanceId = 0;
            if (progEnCours > 0) {
                Programme programme = App.data.Programme(progEnCours);
                ProgrammeTexte = programme.Nom;
                ProgrammeTexteColor = (Color)Application.Current.Resources["DimTextColor"];
                ProgrammeTexteTransform = TextTransform.Uppercase;

                DateTime today = DateTime.Today;
                DateTime dateDemarrage = Utils.GetData("ProgrammeDateDemarrage", today, false);

                // Days are counted inclusively, so the start day is day 1; a missing stored start
                // date defaults to today.
                int joursEcoules = (today - dateDemarrage).Days + 1;
                int nbJours = programme.Jours.Length;
                Utils.Print(string.Format("Nb jours du programme:{0} jours écoulés:{1}", nbJours, joursEcoules));
                // Example: a 28-day program started 28 days ago gives joursEcoules 29 and ends
                // here; the stored id is cleared, but programmeId still holds it for this refresh.
                if (joursEcoules > nbJours) {
                    // Le prog est terminé, on n'en démarre pas un nouveau systématiquement
                    Utils.SetData("ProgrammeEnCours", 0, false);
                    ProgrammeTexte = "Je démarre un nouveau programme...";
                    ProgrammeTexteColor = (Color)Application.Current.Resources["AltTextColor"];
                    ProgrammeTexteTransform = TextTransform.Default;
                } else {
                    // A program started 10 days ago gives joursEcoules 11 and index 10 into
                    // programme.Jours, whose entry is a Jour id, not a session id.
                    int curDayIndex = joursEcoules - 1;
                    int curDayId = programme.Jours[curDayIndex];
                    Jour day = App.data.Jour(curDayId);
                    // Any non-positive session id on the day collapses to 0, which means no
                    // session.
                    seanceId = day.Seance > 0 ? day.Seance : 0;
                }

            } else {
                ProgrammeTexte = "Je démarre un nouveau programme...";
                ProgrammeTexteColor = (Color)Application.Current.Resources["AltTextColor"];
                ProgrammeTexteTransform = TextTransform.Default;
            }

            OnPropertyChanged("ProgrammeTexte");
            OnPropertyChanged("ProgrammeTexteColor");
            OnPropertyChanged("ProgrammeTexteTransform");

            // Mise à jour de l'illustration de la séance du jour
            UpdateSeanceDuJour();
        }


        /// <summary>
        /// Badges are stored as a comma-separated id string; an empty string shows the no-badge
        /// state and leaves BadgeItems as it was.
        /// </summary>
        public void UpdateBadges()
        {
            string badges = Utils.GetData("Badges", "");
            if (badges == "") {
                NoBadge = true;
            } else {
                NoBadge = false;
                List<string> badgesList = new List<string>();
                // A saved list such as ",3,7" splits with an empty first entry; List.Remove drops
                // only that first empty entry.
                badgesList = badges.Split(new char[] { ',' }).ToList();
                // Supprimer l'entrée vide
                badgesList.Remove("");

                // A new collection is built on each call, so the BadgeItems notification below is
                // what rebinds the list.
                BadgeItems = new ObservableCollection<BadgeListItem>();
                for (int i = 0; i < badgesList.Count; i++) {
                    int id;
                    // Entries that are not integers, or that have no badge in App.succes, are
                    // skipped silently.
                    if (int.TryParse(badgesList[i], out id)) {
                        Badge badge = App.succes.GetBadge(id);
                        if (badge != null) {
                            BadgeListItem bdg = new BadgeListItem {
                                BadgeData = badge,
                                ImageSource = ImageSource.FromResource(string.Format("ZENRAREN.Images.Succes.{0}", badge.imageSource))
                            };
                            BadgeItems.Add(bdg);
                        }
                    }
                }
            }

            OnPropertyChanged("NoBadge");
            OnPropertyChanged("BadgeItems");
        }


        /// <summary>
        /// Relies on seanceId as set by UpdateProgrammeEnCours; a session is shown as its name
        /// followed by "#" and its number.
        /// </summary>
        private void UpdateSeanceDuJour()
        {
            if (seanceId > 0) {
                Seance sc = App.data.Seance(seanceId);
                SeanceTexte = sc.Nom + " #" + sc.Numero;
                SeanceTexteColor = (Color)Application.Current.Resources["DimTextColor"];
                SeanceTexteTransform = TextTransform.Uppercase;
            } else {
                SeanceTexte = "Aucune séance programmée";
                SeanceTexteColor = (Color)Application.Current.Resources["AltTextColor"];
                SeanceTexteTransform = TextTransform.Default;
            }

            OnPropertyChanged("SeanceTexte");
            OnPropertyChanged("SeanceTexteColor");
            OnPropertyChanged("SeanceTexteTransform");

        }


        /// <summary>
        /// A known program opens directly; with none (programmeId 0), it falls back to tab 2
        /// through ChangeTab.
        /// </summary>
        private async void OnOuvreProgramme()
        {
            if (programmeId >= 1) {
                _ShowLoader();
                if (App.landscapeMode) {
                    App.mainPageLS.ShowProgrammeSilently(programmeId);
                } else {
                    App.mainPage.ShowProgrammeSilently(programmeId);
                }
            } else {
                _ShowLoader();
                await App.mainViewModel.ChangeTab(2, false);
            }
        }


        /// <summary>
        /// Same pattern for today's session, falling back to tab 3.
        /// </summary>
        private async void OnOuvreSeance()
        {
            if (seanceId > 0) {
                _ShowLoader();
                if (App.landscapeMode) {
                    App.mainPageLS.ShowSeanceSilently(seanceId);
                } else {
                    App.mainPage.ShowSeanceSilently(seanceId);
                }
            } else {
                _ShowLoader();
                await App.mainViewModel.ChangeTab(3, false);
            }
        }


        /// <summary>
        /// _ShowLoader is not awaited, so the 100 ms delay is the only pause between starting the
        /// loader and pushing the modal editor.
        /// </summary>
        private async void OnEditProfil()
        {
            _ShowLoader();
            await Task.Delay(100);

            if (App.landscapeMode) {
                Application.Current.MainPage.Navigation.PushModalAsync(new InfosUserPageLS(), false);
            } else {
                Application.Current.MainPage.Navigation.PushModalAsync(new InfosUserPage(), false);
            }
        }


        private void OnErrorReport()
        {
            // The profile report carries no item id or title, unlike the program report.
            Utils.SendErrorReport("profil", "", "");
        }


        /// <summary>
        /// Because this is async void, callers cannot wait for the loader to appear.
        /// </summary>
        private async void _ShowLoader()
        {
            if (App.landscapeMode) {
                await App.mainPageLS.ShowLoader(false);
            } else {
                await App.mainPage.ShowLoader(false);
            }
        }

        /// <summary>
        /// Club members are reported to a separate endpoint; both endpoints take the user id as
        /// uid.
        /// </summary>
        private async void UpdateLastConnection()
        {
            // On met à jour la date de dernière connexion sur le site
            string lastConnectionUrl = "";
            if (App.user.Statut == "club") {
                lastConnectionUrl = String.Format("https://www.club-sante.example/clubs/app/app_last_connection.php?uid={0}", App.user.Id);
            } else {
                lastConnectionUrl = String.Format("https://www.club-sante.example/app/v2/app_last_connection.php?uid={0}", App.user.Id);
            }
            // The response is ignored and any exception is only printed, so a failed request never
            // reaches the caller.
            try {
                await App.httpClient.GetAsync(lastConnectionUrl, HttpCompletionOption.ResponseContentRead);
                Utils.Print("Enregistrement dernier accès dans la base " + lastConnectionUrl);
            } catch (Exception) {
                Utils.Print("Echec enregistrement dernier accès dans la base");
            }
        }

    }


    /// <summary>
    /// One displayed badge with its image and its own tap command; instances are built by
    /// UpdateBadges.
    /// </summary>
    public class BadgeListItem
    {
        public Badge BadgeData { get; set; }
        public Xamarin.Forms.ImageSource ImageSource { get; set; }
        public ICommand AfficheBadge { get; set; }

        public BadgeListItem()
        {
            AfficheBadge = new Command(OnAfficheBadge);
        }

        /// <summary>
        /// Opens the badge detail page modally, using the landscape variant when needed.
        /// </summary>
        private async void OnAfficheBadge()
        {
            if (App.landscapeMode) {
                await Application.Current.MainPage.Navigation.PushModalAsync(new BadgePageLS(BadgeData, false, null, null), false);
            } else {
                await Application.Current.MainPage.Navigation.PushModalAsync(new BadgePage(BadgeData, false, null, null), false);
            }
        }
    }
}
