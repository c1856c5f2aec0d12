/*
 * Backs the screen for one workout session. The constructor builds display strings from the
 * session record, and the first play request asks a server for stream URLs for this user and keeps
 * them in a StreamInfo that later plays, full-screen and casting reuse. Every action drives one of
 * three views, picked by App.desktop first and then App.landscapeMode. Favorites, viewed sessions,
 * monthly totals and badge counters live in local storage as comma-joined id strings or numbers.
 * OnSeanceTerminee runs once; it updates those counters, then CheckSucces queues newly earned
 * badges, and AfficheSucces and AfficheSuccesSuivant show them one modal page at a time.
 */
using GoogleCast;
using GoogleCast.Channels;
using GoogleCast.Models.Media;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using ZENRAREN.Models;
using ZENRAREN.Views;
using Xamarin.Forms;

namespace ZENRAREN.ViewModels
{
    /// <summary>
    /// Most properties are plain auto-properties, so the bound view only sees a change where an
    /// explicit OnPropertyChanged call follows it.
    /// </summary>
    public class SeanceViewModel : BindableObject
    {
        /// <summary>
        /// Loaded once by id in the constructor; every display string and every completion
        /// statistic is read from this record.
        /// </summary>
        private Seance seance;
        /// <summary>
        /// Stays true until the end-of-session button has been shown after the first successful
        /// stream fetch, so that button is shown once per view model.
        /// </summary>
        private bool afficheBoutonFinDeSeance = true;
        /// <summary>
        /// Blocks a second StartCasting while one is running; each normal return from StartCasting
        /// clears it again.
        /// </summary>
        private bool initCast;
        /// <summary>
        /// Queue of badges earned on completion and not yet shown: CheckSucces appends to it and
        /// AfficheSucces takes from the front.
        /// </summary>
        private List<Badge> badgesGagnes = new List<Badge>();
        /// <summary>
        /// True while the badge queue is being shown; AfficheSuccesSuivant does nothing while it is
        /// false.
        /// </summary>
        private bool showingSuccess;
        /// <summary>
        /// Makes the body of OnSeanceTerminee run at most once for this view model.
        /// </summary>
        private bool seanceTerminee;
        /// <summary>
        /// The three views are set from outside; only the one that matches App.desktop and
        /// App.landscapeMode at call time is used.
        /// </summary>
        public SeanceView seanceView { get; set; }
        public SeanceViewLS seanceViewLS { get; set; }
        public SeanceViewDesktop seanceViewDesktop { get; set; }
        private int _id { get; set; }
        public string Image { get; set; }
        public string Titre { get; set; }
        /// <summary>
        /// Backing value for OpaciteFavori: 1.0 when the session is a favorite, 0.5 otherwise.
        /// </summary>
        private double opaciteFavori { get; set; }
        public double OpaciteFavori
        {
            get
            {
                return opaciteFavori;
            }
            set
            {
                opaciteFavori = value;
                OnPropertyChanged("OpaciteFavori");
            }
        }
        /// <summary>
        /// Mirrors whether seanceIdStr is in listeFavoris; OnAjouteRetireFavori keeps the two in
        /// step.
        /// </summary>
        private bool favori { get; set; }
        private string seanceIdStr { get; set; }
        /// <summary>
        /// Parsed from the stored "FavorisSeances" string and written back whole on every change.
        /// </summary>
        private List<string> listeFavoris { get; set; }
        public List<Tag> TagItems { get; set; }
        public bool TagsVisible { get; set; }
        public string Coach { get; set; }
        public string Duree { get; set; }
        public string Niveau { get; set; }
        public string Calories { get; set; }
        public string Accessoires { get; set; }
        public string Cardio { get; set; }
        public string Renfo { get; set; }
        public string Coordination { get; set; }
        public string Mobilite { get; set; }
        public string DifficulteLabel { get; set; }
        public string Bras { get; set; }
        public string Jambes { get; set; }
        public string Torse { get; set; }
        public string Abdos { get; set; }
        public string Dos { get; set; }
        public string Epaules { get; set; }
        public string Fessiers { get; set; }
        public string Descriptif { get; set; }
        /// <summary>
        /// mobileStream is also the backing field of VideoStream, so setting either one changes
        /// both.
        /// </summary>
        private string mobileStream { get; set; }
        /// <summary>
        /// fullStream always receives the 1080 URL, and hlsStream the URL passed to the cast page
        /// as CastStream.
        /// </summary>
        private string fullStream { get; set; }
        private string hlsStream { get; set; }
        /// <summary>
        /// The setter raises a change for VideoStream only; the stream fields written directly do
        /// not notify.
        /// </summary>
        public string VideoStream
        {
            get
            {
                return mobileStream;
            }
            set
            {
                mobileStream = value;
                OnPropertyChanged("VideoStream");
            }
        }
        /// <summary>
        /// These visibility flags notify the view only through the manual OnPropertyChanged calls
        /// in the methods below.
        /// </summary>
        public bool VideoVisible { get; set; }
        public bool VignetteVisible { get; set; } = true;
        public bool AffichageIconeLecture { get; set; } = true;
        public bool SpinnerRunning { get; set; }
        public bool BoutonOptions { get; set; }
        public bool OptionsEcran { get; set; }
        public bool FinSeancetVisible { get; set; }
        public bool CastButtonVisible { get; set; }
        /// <summary>
        /// Null until the first successful fetch; OnAfficheVideo uses a non-null value to replay
        /// without asking the server again, and OnEntrePleinEcran and StartCasting write into it.
        /// </summary>
        public StreamInfo streamInfo { get; set; }
        /// <summary>
        /// Once set, later media failures no longer switch back to the thumbnail.
        /// </summary>
        private bool mediaOpened { get; set; }
        private ObservableCollection<IReceiver> castDevices { get; set; }
        private IReceiver selectedCastDevice { get; set; }
        public ICommand AfficheVideo { get; set; }
        public ICommand AfficheOptions { get; set; }
        public ICommand FermeOptions { get; set; }
        public ICommand EntrePleinEcran { get; set; }
        public ICommand LanceCast { get; set; }
        public ICommand AjouteRetireFavori { get; set; }
        public ICommand SeanceTerminee { get; set; }
        public ICommand BackPage { get; set; }
        public ICommand ShowDisclaimer { get; set; }
        public ICommand ErrorReport { get; set; }
        public ICommand ShowControls { get; set; }

        /// <summary>
        /// Needs App.data to hold the session, its coach and its tags and accessories; every
        /// display string is built here, once.
        /// </summary>
        public SeanceViewModel(int id)
        {
            _id = id;
            seance = App.data.Seance(id);
            Image = "https://www.video-coaching.example/app/gestion/helpers/app_get_video_thumb.php?vid=" + seance.Id;
            Titre = seance.Nom + " #" + seance.Numero;
            seanceIdStr = id.ToString();
            // An empty stored string splits into one empty entry, so a first favorite is saved as
            // ",12" and reads back as "" and "12"; Contains still matches.
            string stListeFavoris = Utils.GetData("FavorisSeances", "", false);
            listeFavoris = stListeFavoris.Split(',').ToList();
            favori = listeFavoris.Contains(seanceIdStr);
            SetStatutFavori();
            TagItems = new List<Tag>();
            // Tag id 0 is skipped; TagsVisible is false when no non-zero tag remains.
            foreach (int t in seance.Tags)
            {
                if (t != 0) {
                    TagItems.Add(App.data.Tag(t));
                }
            }
            TagsVisible = TagItems.Count > 0;
            Coach = "Avec " + App.data.Coach(seance.Coach).Nom;
            // Duree is stored in seconds and the integer division truncates, for example 1799
            // becomes "29 min".
            int duree = seance.Duree / 60;
            Duree = duree + " min";
            Niveau = seance.Niveau.ToString();
            Calories = seance.Calories + " kcal";
            int nbAccess = seance.Materiel.Length;
            string[] arrAccess = new string[nbAccess];
            for (int i = 0; i < nbAccess; i++)
            {
                // A material id of 0 leaves a null slot, which is left out of the joined list.
                if (seance.Materiel[i] != 0)
                {
                    // Only the first name found keeps its case and the rest are lowercased, so the
                    // joined list reads as one phrase, for example "Tapis, haltères".
                    if (arrAccess.Any(a => a != null))
                    {
                        arrAccess[i] = App.data.Accessoire(seance.Materiel[i]).Nom.ToLower();
                    }
                    else
                    {
                        arrAccess[i] = App.data.Accessoire(seance.Materiel[i]).Nom;
                    }
                }
            }
            Accessoires = string.Join(", ", arrAccess.Where(a => a != null));
            // The result is empty only when Materiel is empty or holds only 0s.
            if (Accessoires == "") {
                Accessoires = "-";
            }
            // Each score is shown as the stored value over 5, for example 3 gives "3/5".
            Cardio = seance.Cardio + "/5";
            Renfo = seance.Renfo + "/5";
            Coordination = seance.Coordination + "/5";
            Mobilite = seance.Mobilite + "/5";
            DifficulteLabel = "Intensité";
            Bras = seance.Bras + "/5";
            Jambes = seance.Jambes + "/5";
            Torse = seance.Torse + "/5";
            Abdos = seance.Abdos + "/5";
            Dos = seance.Dos + "/5";
            Epaules = seance.Epaules + "/5";
            Fessiers = seance.Fessiers + "/5";
            Descriptif = seance.Descriptif;
            AfficheVideo = new Command(OnAfficheVideo);
            AfficheOptions = new Command(OnAfficheOptions);
            FermeOptions = new Command(OnFermeOptions);
            EntrePleinEcran = new Command(OnEntrePleinEcran);
            SeanceTerminee = new Command(OnSeanceTerminee);
            LanceCast = new Command(OnLanceCast);
            AjouteRetireFavori = new Command(OnAjouteRetireFavori);
            BackPage = new Command(OnBackPage);
            ShowDisclaimer = new Command(OnDisclaimer);
            ErrorReport = new Command(OnErrorReport);
            ShowControls = new Command(OnShowControls);
        }

        /// <summary>
        /// Pushes the favorite state to the view through OpaciteFavori's notifying setter.
        /// </summary>
        private void SetStatutFavori()
        {
            OpaciteFavori = favori ? 1.0 : 0.5;
        }

        /// <summary>
        /// Runs from the AfficheVideo command as async void. With a stream already known it only
        /// shows and replays; otherwise it fetches the streams first and builds streamInfo.
        /// </summary>
        private async void OnAfficheVideo()
        {
            if (streamInfo != null)
            {
                // spinner false leaves SpinnerRunning as it was, because a replay needs no loading
                // indicator.
                AfficheCacheVideo(true, false);
                if (App.desktop)
                {
                    seanceViewDesktop.PlayVideo();
                } else if (App.landscapeMode)
                {
                    seanceViewLS.PlayVideo();
                }
                else
                {
                    seanceView.PlayVideo();
                }
            }
            else
            {
                // Shows the spinner before the fetch; OnMediaOpened or a failure path stops it.
                AfficheCacheVideo(true);
                try
                {
                    bool resultVideo = await GetVideoStreamsAsync();
                    if (resultVideo)
                    {
                        // Captures the URLs as they stand now; on desktop MobileStream receives
                        // the http variant that the VideoStream setter stored.
                        streamInfo = new StreamInfo()
                        {
                            Titre = Titre,
                            ImgSource = Image,
                            MobileStream = mobileStream,
                            FullStream = fullStream,
                            CastStream = hlsStream,
                        };
                        if (afficheBoutonFinDeSeance)
                        {
                            if (App.desktop)
                            {
                                seanceViewDesktop.AfficheBoutonFinDeSeance();
                            } else if (App.landscapeMode)
                            {
                                seanceViewLS.AfficheBoutonFinDeSeance();
                            }
                            else
                            {
                                seanceView.AfficheBoutonFinDeSeance();
                            }
                            afficheBoutonFinDeSeance = false;
                        }
                        // The cast button appears only once streamInfo exists, and StartCasting
                        // writes into it.
                        CastButtonVisible = true;
                        OnPropertyChanged("CastButtonVisible");
                    } else
                    {
                        // The alert for this case has already been shown by GetVideoStreamsAsync,
                        // so only the view is reset here.
                        AfficheCacheVideo(false);
                    }
                }
                catch (Exception)
                {
                    // Catches exceptions thrown by the request itself or by int.Parse of the user
                    // id, none of which GetVideoStreamsAsync catches.
                    AfficheCacheVideo(false);
                    await Application.Current.MainPage.DisplayAlert("Problème !", "Un problème est survenu lors de la demande d'accès à la vidéo.\n\nMerci de réessayer ultérieurement.", "Fermer");
                }
            }
        }

        /// <summary>
        /// Asks the server for this user's stream URLs for the session and fills the stream fields.
        /// It returns false after showing an alert on any failure the server answers; a request that
        /// throws, or the id parse, is shown by OnAfficheVideo.
        /// </summary>
        private async Task<bool> GetVideoStreamsAsync()
        {
            // int.Parse throws FormatException when App.user.Id is not numeric; OnAfficheVideo
            // catches it.
            string sData = JsonConvert.SerializeObject(new SeanceData
            {
                vid = _id,
                user_id = int.Parse(App.user.Id),
                user_email = App.user.Email,
                user_type = App.user.Statut,
            });
            // Cancels every pending request on the shared App.httpClient, not only earlier video
            // requests.
            App.httpClient.CancelPendingRequests();
            // StringContent without a media type sends the JSON as text/plain in UTF-8.
            var response = await App.httpClient.PostAsync("https://www.video-coaching.example/app/gestion/helpers/app_get_video.php", new StringContent(sData));
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    var result = await response.Content.ReadAsStringAsync();
                    SeanceData seanceData = JsonConvert.DeserializeObject<SeanceData>(result);
                    // The server reports a refusal through the error flag inside a success
                    // response.
                    if (seanceData.error)
                    {
                        // The alert is queued on the main thread and not awaited, so false is
                        // returned at once.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Application.Current.MainPage.DisplayAlert("Problème !", "Un problème est survenu lors de la demande d'accès à la vidéo.\n\nMerci de réessayer ultérieurement.", "Fermer");
                        });
                        return await Task.FromResult(false);
                    }
                    if (App.desktop)
                    {
                        // Desktop playback gets the 1080 URL with "https" replaced by "http"; the
                        // original https URL is kept in fullStream.
                        VideoStream = seanceData.stream1080.Replace("https", "http");
                        fullStream = seanceData.stream1080;
                        hlsStream = seanceData.streamHls;
                    }
                    else
                    {
                        // Picks the stream from the screen width: below 720 takes stream480, below
                        // 1080 takes stream720, otherwise stream1080; for example a width of 750
                        // takes stream720.
                        if (App.resWidth < 720)
                        {
                            mobileStream = seanceData.stream480;
                        }
                        else if (App.resWidth < 1080)
                        {
                            mobileStream = seanceData.stream720;
                        }
                        else
                        {
                            mobileStream = seanceData.stream1080;
                        }
                        VideoStream = mobileStream;
                        fullStream = seanceData.stream1080;
                        hlsStream = seanceData.streamHls;
                        // The raw server response is printed on mobile only.
                        Utils.Print(result);
                    }
                    return await Task.FromResult(true);
                }
                catch
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Problème !", "Un problème est survenu lors de la demande d'accès à la vidéo.\n\nMerci de réessayer ultérieurement.", "Fermer");
                    });
                    return await Task.FromResult(false);
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Problème !", "Un problème est survenu lors de la demande d'accès à la vidéo.\n\nMerci de réessayer ultérieurement.", "Fermer");
                });
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// montreVideo true shows the player and hides the thumbnail, false does the reverse; when
        /// spinner is true the spinner follows montreVideo, so hiding also stops it.
        /// </summary>
        private void AfficheCacheVideo(bool montreVideo, bool spinner = true)
        {
            if (spinner)
            {
                SpinnerRunning = montreVideo;
            }
            VignetteVisible = !montreVideo;
            VideoVisible = montreVideo;
            OnPropertyChanged("SpinnerRunning");
            OnPropertyChanged("VignetteVisible");
            OnPropertyChanged("VideoVisible");
        }

        /// <summary>
        /// Stops the spinner, reveals the options button and records the first successful open.
        /// </summary>
        public void OnMediaOpened()
        {
            SpinnerRunning = false;
            OnPropertyChanged("SpinnerRunning");
            BoutonOptions = true;
            OnPropertyChanged("BoutonOptions");
            mediaOpened = true;
        }
        /// <summary>
        /// Before the first open, a failure returns to the thumbnail so the user can try again;
        /// after it, failures are ignored.
        /// </summary>
        public void OnMediaFailed()
        {
            if (mediaOpened)
            {
                return;
            }
            Utils.Print("Erreur lecture du média");
            AfficheCacheVideo(false);
        }
        public void OnMediaEnded()
        {
            Utils.Print("lecture du média terminée");
        }

        /// <summary>
        /// Swaps the options button for the options panel; OnFermeOptions swaps them back.
        /// </summary>
        private void OnAfficheOptions()
        {
            BoutonOptions = false;
            OptionsEcran = true;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");
        }

        private void OnFermeOptions()
        {
            BoutonOptions = true;
            OptionsEcran = false;
            OnPropertyChanged("BoutonOptions");
            OnPropertyChanged("OptionsEcran");
        }

        /// <summary>
        /// No desktop branch: it uses the landscape or portrait view, and it needs streamInfo to be
        /// set already.
        /// </summary>
        private async void OnEntrePleinEcran()
        {
            // Raises the global full-screen flag before anything else, then shows the main page
            // loader for the current orientation.
            App.videoFullScreen = true;
            if (App.landscapeMode)
            {
                await App.mainPageLS.ShowLoader(false);
            }
            else
            {
                await App.mainPage.ShowLoader(false);
            }
            OnFermeOptions();
            if (App.landscapeMode)
            {
                // The paused position is stored in streamInfo.Position, where the full-screen page
                // can read it.
                seanceViewLS.PauseVideo();
                streamInfo.Position = seanceViewLS.GetVideoPosition();
            }
            else
            {
                seanceView.PauseVideo();
                streamInfo.Position = seanceView.GetVideoPosition();
            }
            // Shows the thumbnail in place of the player, waits 100 ms, then removes the player
            // from the view.
            VignetteVisible = true;
            VideoVisible = false;
            OnPropertyChanged("VignetteVisible");
            OnPropertyChanged("VideoVisible");
            await Task.Delay(100);
            if (App.landscapeMode)
            {
                seanceViewLS.RemoveVideo();
            }
            else
            {
                seanceView.RemoveVideo();
            }
            // The full-screen page gets the session view of the current orientation, which it
            // marks on its way back.
            if (!App.landscapeMode)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new VideoPage(streamInfo, seanceView));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new VideoPage(streamInfo, seanceViewLS));
            }
        }

        /// <summary>
        /// Public and async void; the flag makes repeated calls return at once. On mobile the
        /// controls are hidden here, and AfficheSuccesSuivant shows them again after the badges.
        /// </summary>
        public async void OnSeanceTerminee()
        {
            if (seanceTerminee)
            {
                return;
            }
            seanceTerminee = true;
            if (App.desktop)
            {
                seanceViewDesktop.CacheBoutonFinDeSeance();
            } else if (App.landscapeMode)
            {
                seanceViewLS.HideControls();
                seanceViewLS.CacheBoutonFinDeSeance();
            }
            else
            {
                seanceView.HideControls();
                seanceView.CacheBoutonFinDeSeance();
            }
            await Task.Delay(100);
            // The empty entry is dropped so stored ids are clean: "" gives "12", and "3,7" plus 12
            // gives "3,7,12"; an id already present is not added twice.
            string stSeancesVues = Utils.GetData("SeancesVues", "", false);
            List<string> _listeVues = new List<string>();
            _listeVues = stSeancesVues.Split(',').ToList();
            _listeVues.Remove("");
            string _seanceIdStrVue = _id.ToString();
            if (!_listeVues.Contains(_seanceIdStrVue))
            {
                _listeVues.Add(_seanceIdStrVue);
            }
            stSeancesVues = string.Join(",", _listeVues);
            Utils.SetData("SeancesVues", stSeancesVues, false);
            // The default of two months back makes the very first completion count as a new month.
            DateTime dateDerniereSeance = Utils.GetData("DateDerniereSeance", DateTime.Now.AddMonths(-2), false);
            int currentYear = DateTime.Now.Year;
            int currentMonth = DateTime.Now.Month;
            int caloriesDuMois = Utils.GetData("CaloriesDuMois", 0, false);
            int seancesDuMois = Utils.GetData("SeancesDuMois", 0, false);
            // A different year or month restarts the count, for example a last session in month 1
            // and now month 2 gives 1 session and this session's calories.
            if (dateDerniereSeance.Year != currentYear || dateDerniereSeance.Month != currentMonth)
            {
                seancesDuMois = 1;
                caloriesDuMois = seance.Calories;
            } else
            {
                seancesDuMois++;
                caloriesDuMois += seance.Calories;
            }
            // Saved before CheckSucces runs, because its monthly badge test reads SeancesDuMois
            // back from storage.
            Utils.SetData("SeancesDuMois", seancesDuMois, false);
            Utils.SetData("CaloriesDuMois", caloriesDuMois, false);
            Utils.SetData("DateDerniereSeance", DateTime.Now, false);
            // The list page's seen icon is updated only for sessions that are not favorites.
            if (!favori)
            {
                App.seancesListeViewModel?.UpdateIconeVu(_id);
            }
            CheckSucces();
            App.profilViewModel.UpdateStats();
            Utils.Print("séance terminée !");
        }

        /// <summary>
        /// Each of the six criteria updates a stored counter, asks App.succes.TesteSucces for the
        /// badges matching a BadgeCondition, and queues those whose ids are not stored yet. _badges
        /// is read once and not updated here, so only ids stored before this call are filtered out.
        /// </summary>
        private void CheckSucces()
        {
            // Ids are appended with a leading comma, so "" plus badge 5 gives ",5"; the Remove("")
            // on the next read drops the empty entry.
            string stBadges = Utils.GetData("Badges", "", false);
            List<string> _badges = new List<string>();
            _badges = stBadges.Split(',').ToList();
            _badges.Remove("");
            string badgeId;
            List<Badge> listeBadgesGagnes;

            // Nombre d'heures de fitness
            int totalMinutesFitness = Utils.GetData("TotalMinutesFitness", 0, false);
            // Adds whole minutes of this session, then tests whole hours, for example 170 total
            // minutes gives 2 hours.
            totalMinutesFitness += seance.Duree / 60;
            int heuresFitness = totalMinutesFitness / 60;
            Utils.SetData("TotalMinutesFitness", totalMinutesFitness, false);
            listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.HeuresFitness, heuresFitness, 0));
            if (listeBadgesGagnes.Count > 0)
            {
                foreach (Badge _badgeGagne in listeBadgesGagnes)
                {
                    badgeId = _badgeGagne.id.ToString();
                    if (!_badges.Contains(badgeId))
                    {
                        badgesGagnes.Add(_badgeGagne);
                        stBadges += "," + badgeId;
                        Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                    }
                    else
                    {
                        Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                    }
                }
            }

            // Nombre de calories brûlées
            int totalCalories = Utils.GetData("TotalCalories", 0, false);
            totalCalories += seance.Calories;
            Utils.SetData("TotalCalories", totalCalories, false);
            listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.CaloriesPerdues, totalCalories, 0));
            if (listeBadgesGagnes.Count > 0)
            {
                foreach (Badge _badgeGagne in listeBadgesGagnes)
                {
                    badgeId = _badgeGagne.id.ToString();
                    if (!_badges.Contains(badgeId))
                    {
                        badgesGagnes.Add(_badgeGagne);
                        stBadges += "," + badgeId;
                        Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                    }
                    else
                    {
                        Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                    }
                }
            }

            // Nombre de séances de la même catégorie
            int idCategorie = seance.Categorie;
            // One counter per category, stored under the key "SeancesCategorie" followed by the
            // id, for example "SeancesCategorie3".
            int compteSeancesCategorie = Utils.GetData("SeancesCategorie" + idCategorie, 0, false);
            compteSeancesCategorie++;
            Utils.SetData("SeancesCategorie" + idCategorie, compteSeancesCategorie, false);
            listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.SeancesMemeCategorie, compteSeancesCategorie, idCategorie));
            if (listeBadgesGagnes.Count > 0)
            {
                foreach (Badge _badgeGagne in listeBadgesGagnes)
                {
                    badgeId = _badgeGagne.id.ToString();
                    if (!_badges.Contains(badgeId))
                    {
                        badgesGagnes.Add(_badgeGagne);
                        stBadges += "," + badgeId;
                        Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                    }
                    else
                    {
                        Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                    }
                }
            }

            // Nombre de séances dans la semaine
            CultureInfo ciFr = new CultureInfo("fr-FR");
            // The week number comes from the fr-FR calendar with weeks starting on Monday and
            // counted from the first full week. Only this number is stored, so the same week
            // number in another year also counts as the same week.
            int semaineNum = ciFr.Calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
            int derniereSemaineSeance = Utils.GetData("DerniereSemaineSeance", 0, false);
            if (semaineNum == derniereSemaineSeance)
            {
                int compteSeancesEnSemaine = Utils.GetData("TotalSeancesSemaine", 0, false);
                compteSeancesEnSemaine++;
                Utils.SetData("TotalSeancesSemaine", compteSeancesEnSemaine, false);
                listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.SeancesParSemaine, compteSeancesEnSemaine, 0));
                if (listeBadgesGagnes.Count > 0)
                {
                    foreach (Badge _badgeGagne in listeBadgesGagnes)
                    {
                        badgeId = _badgeGagne.id.ToString();
                        if (!_badges.Contains(badgeId))
                        {
                            badgesGagnes.Add(_badgeGagne);
                            stBadges += "," + badgeId;
                            Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                        }
                        else
                        {
                            Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                        }
                    }
                }
            }
            else
            {
                // A new week restarts the count at 1, and no weekly badge is tested for this first
                // session.
                Utils.SetData("DerniereSemaineSeance", semaineNum, false);
                Utils.SetData("TotalSeancesSemaine", 1, false);
            }

            // Nombre de séances dans le mois
            int seancesMois = Utils.GetData("SeancesDuMois", 1, false);
            listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.SeancesParMois, seancesMois, 0));
            if (listeBadgesGagnes.Count > 0)
            {
                foreach (Badge _badgeGagne in listeBadgesGagnes)
                {
                    badgeId = _badgeGagne.id.ToString();
                    if (!_badges.Contains(badgeId))
                    {
                        badgesGagnes.Add(_badgeGagne);
                        stBadges += "," + badgeId;
                        Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                    }
                    else
                    {
                        Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                    }
                }
            }

            // Variété des séances effectuées (au moins 1 séance dans chaque catégorie)
            string stSeancesCategoriesVues = Utils.GetData("CategoriesSeancesVues", "", false);
            List<string> _categoriesSeancesVues = new List<string>();
            _categoriesSeancesVues = stSeancesCategoriesVues.Split(',').ToList();
            _categoriesSeancesVues.Remove("");
            int nbCategoriesSeancesVues = _categoriesSeancesVues.Count;
            string idCategorieSeance = seance.Categorie.ToString();
            // The count rises only for a category not seen before, but the variety badge is tested
            // every time.
            if (!_categoriesSeancesVues.Contains(idCategorieSeance))
            {
                nbCategoriesSeancesVues++;
                _categoriesSeancesVues.Add(idCategorieSeance);
                stSeancesCategoriesVues = string.Join(",", _categoriesSeancesVues);
                Utils.SetData("CategoriesSeancesVues", stSeancesCategoriesVues, false);
            }
            listeBadgesGagnes = App.succes.TesteSucces(new BadgeCondition(ConditionType.VarieteCategorieSeance, nbCategoriesSeancesVues, 0));
            if (listeBadgesGagnes.Count > 0)
            {
                foreach (Badge _badgeGagne in listeBadgesGagnes)
                {
                    badgeId = _badgeGagne.id.ToString();
                    if (!_badges.Contains(badgeId))
                    {
                        badgesGagnes.Add(_badgeGagne);
                        stBadges += "," + badgeId;
                        Utils.Print("Badge débloqué : " + _badgeGagne.titre);
                    }
                    else
                    {
                        Utils.Print("Badge " + _badgeGagne.titre + " déjà acquis");
                    }
                }
            }

            // The badge list is saved and the display starts only when something new was queued.
            if (badgesGagnes.Count > 0)
            {
                Utils.SetData("Badges", stBadges, false);
                App.profilViewModel.UpdateBadges();
                showingSuccess = true;
                AfficheSuccesSuivant();
            }
        }

        /// <summary>
        /// Shows the first queued badge as a modal page without animation, then removes it once the
        /// push completes; it expects a non-empty queue, which AfficheSuccesSuivant checks.
        /// </summary>
        private async void AfficheSucces()
        {
            if (App.landscapeMode)
            {
                BadgePageLS succesPage = new BadgePageLS(badgesGagnes[0], true, this, null);
                await Application.Current.MainPage.Navigation.PushModalAsync(succesPage, false);
            } else {
                BadgePage succesPage = new BadgePage(badgesGagnes[0], true, this, null);
                await Application.Current.MainPage.Navigation.PushModalAsync(succesPage, false);
            }
            badgesGagnes.RemoveAt(0);
        }

        /// <summary>
        /// Public, and the badge pages receive this view model. While badges remain it shows the
        /// next one; once the queue is empty it ends the sequence and shows the controls again on
        /// mobile views.
        /// </summary>
        public void AfficheSuccesSuivant()
        {
            if (!showingSuccess)
            {
                return;
            }
            if (badgesGagnes.Count > 0)
            {
                AfficheSucces();
                return;
            }
            showingSuccess = false;
            if (App.desktop)
            {
                return;
            }
            if (App.landscapeMode)
            {
                seanceViewLS.ShowControls();
            }
            else
            {
                seanceView.ShowControls();
            }
        }

        /// <summary>
        /// Closes the options panel, then starts casting without waiting for it, since StartCasting
        /// is async void.
        /// </summary>
        private async void OnLanceCast()
        {
            OnFermeOptions();
            StartCasting();
        }

        /// <summary>
        /// Needs streamInfo to be set. It finds receivers on the local network through GoogleCast's
        /// DeviceLocator, lets the user pick one by name, and hands the stream and current position
        /// to a cast page.
        /// </summary>
        private async void StartCasting()
        {
            if (initCast)
            {
                return;
            }
            initCast = true;
            var locator = new DeviceLocator();
            IEnumerable<IReceiver> castReceivers = await locator.FindReceiversAsync();
            castDevices = new ObservableCollection<IReceiver>();
            foreach (IReceiver castReceiver in castReceivers)
            {
                castDevices.Add(castReceiver);
            }
            BindingContext = this;
            // With no receiver found it shows a message, clears the guard and leaves playback
            // untouched.
            if (castDevices.Count == 0)
            {
                Utils.Info("Aucun appareil compatible Chromecast n'a été trouvé sur votre réseau Wifi.");
                initCast = false;
                return;
            }
            if (App.landscapeMode)
            {
                seanceViewLS.PauseVideo();
            }
            else
            {
                seanceView.PauseVideo();
            }
            // The sheet lists each receiver's friendly name and returns the tapped one, or
            // "Annuler" for cancel.
            string action = await Application.Current.MainPage.DisplayActionSheet("Caster la vidéo vers",
                "Annuler", null, castDevices.Select(castDevice => castDevice.FriendlyName).ToArray());
            // SingleOrDefault gives null when nothing matches and throws when two receivers share
            // the chosen name.
            selectedCastDevice = castDevices.SingleOrDefault(castDevice => castDevice.FriendlyName == action);
            // Cancelling, or any choice that matches no receiver, resumes local playback.
            if (selectedCastDevice == null || action == "Annuler")
            {
                if (App.landscapeMode)
                {
                    seanceViewLS.PlayVideo();
                }
                else
                {
                    seanceView.PlayVideo();
                }
                initCast = false;
                return;
            }
            if (App.landscapeMode)
            {
                seanceViewLS.PauseVideo();
            }
            else
            {
                seanceView.PauseVideo();
            }
            // The cast page gets the chosen receiver and the position in seconds, for example 1:30
            // becomes 90.
            streamInfo.CastDevice = selectedCastDevice;
            if (App.landscapeMode)
            {
                streamInfo.CurrentTime = seanceViewLS.GetVideoPosition().TotalSeconds;
            }
            else
            {
                streamInfo.CurrentTime = seanceView.GetVideoPosition().TotalSeconds;
            }
            if (App.landscapeMode)
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new CastPageLS(streamInfo));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new CastPage(streamInfo));
            }           
            initCast = false;
        }

        /// <summary>
        /// Asks for confirmation in both directions; answering "Non" returns before anything is
        /// saved. Otherwise it updates the list, the icon on the list page, storage and the
        /// opacity, in that order.
        /// </summary>
        private async void OnAjouteRetireFavori()
        {
            if (!favori)
            {
                bool add = await Application.Current.MainPage.DisplayAlert("Favoris", "Ajouter cette séance aux favoris ?", "Oui", "Non");
                if (add)
                {
                    listeFavoris.Add(seanceIdStr);
                    App.seancesListeViewModel?.AddIconeFavori(_id);
                    favori = true;
                }
                else
                {
                    return;
                }
            } else
            {
                bool del = await Application.Current.MainPage.DisplayAlert("Favoris", "Retirer cette séance des favoris ?", "Oui", "Non");
                if (del)
                {
                    // List.Remove takes out only the first matching entry.
                    listeFavoris.Remove(seanceIdStr);
                    App.seancesListeViewModel?.RemoveIconeFavori(_id);
                    favori = false;
                }
                else
                {
                    return;
                }
            }
            // The full list, including any empty entry from parsing, is joined and stored again.
            string _listeFavoris = string.Join(",", listeFavoris);
            Utils.SetData("FavorisSeances", _listeFavoris, false);
            SetStatutFavori();
        }

        /// <summary>
        /// Hands the back action to the main page that matches the current orientation.
        /// </summary>
        private void OnBackPage()
        {
            if (App.landscapeMode)
            {
                App.mainPageLS.OnBackPage();
            }
            else
            {
                App.mainPage.OnBackPage();
            }
        }

        private void OnDisclaimer()
        {
            Utils.Debug("Afficher le texte d'avertissement");
        }

        /// <summary>
        /// Sends an error report tagged "séance" with this session's id and title.
        /// </summary>
        private void OnErrorReport()
        {
            Utils.SendErrorReport("séance", _id.ToString(), Titre);
        }

        /// <summary>
        /// Works on the desktop view only.
        /// </summary>
        private void OnShowControls()
        {
            seanceViewDesktop.ShowControls();
        }
    }

    /// <summary>
    /// Carries one session's stream data to the full-screen and cast pages. The URLs are filled
    /// after the fetch, Position when entering full screen, and CastDevice and CurrentTime when a
    /// receiver is chosen; Channel is not set in this class.
    /// </summary>
    public class StreamInfo
    {
        public string Titre { get; set; }
        public ImageSource ImgSource { get; set; }
        public string MobileStream { get; set; }
        public string FullStream { get; set; }
        public string CastStream { get; set; }
        public IMediaChannel Channel { get; set; }
        public IReceiver CastDevice { get; set; }
        public double CurrentTime { get; set; }
        public TimeSpan Position { get; set; }
    }
}
