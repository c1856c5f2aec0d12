/*
 * Sets up the process-wide static state that the rest of the app reads: device idiom flags, screen
 * metrics, the shared HttpClient, the signed-in user and data, and slots for the main pages and
 * view models. The constructor runs in a fixed order: it loads the XAML, seeds the random
 * generator, and sets the client timeout. It then picks the orientation mode from the idiom,
 * measures the screen except on desktop, adds default headers, and shows InitialisationPage. The
 * lifecycle overrides keep the screen awake only while the app is in the foreground on non-desktop
 * devices.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Interfaces;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using ZENRAREN.Views;
using System.Net.Http.Headers;

namespace ZENRAREN
{
    public partial class App : Application
    {
        // Application Infos
        public const string version = "2.3.6";
        public const string GODLOGIN = "GODLOGIN_PLACEHOLDER";
        // Device Global Vars
        public static double resWidth, resHeight, screenDensity, screenWidth, screenHeight;
        /// <summary>
        /// Created in the constructor, so it is null until an App has been built.
        /// </summary>
        public static Random random;
        /// <summary>
        /// landscapeMode is set for both tablet and desktop, while desktop is set only for the
        /// desktop idiom. lowres is set only on iOS, and only when the screen is measured.
        /// </summary>
        public static bool GodMode = false, landscapeMode = false, desktop = false, lowres = false;
        // Utilisateur
        public static ImageSource defaultUserImage = ImageSource.FromResource("ZENRAREN.Images.portrait-default.png");
        /// <summary>
        /// Shared by every page as the current session's state. data stays null until something
        /// assigns it.
        /// </summary>
        public static Utilisateur user = new Utilisateur();
        public static Donnees data = null;
        public static Succes succes = new Succes();
        public static bool canInteract = true;
        // URLs
        public const string baseUrl = "https://www.coachapp.example/app/";
        public const string zendenorBaseUrl = "https://www.coachapp.example/clubs/app/";
        public const string videoJsonUrl = "https://api.vod2.infomaniak.com/res/media/";
        public const string cgvUrl = "https://www.coachapp.example/conditions-generales-de-ventes";
        public const string legalUrl = "https://www.coachapp.example/mentions-legales";
        public const string offresUrl = "https://www.coachapp.example/nos-abonnements";
        public const string branorexLostPassword = "https://www.coachapp.example/mon-compte/lost-password";
        public const string zendenorLostPassword = "https://www.coachapp.example/clubs/lost_password.php";
        public const string updateUrl = "https://www.coachapp.example/app/json/update";
        public const string motivationUrl = "https://www.coachapp.example/app/json/motivation";
        public const string contenuJsonUrl = "https://www.coachapp.example/app/json/app_content.json";
        public const string baseImageUrl = "https://www.coachapp.example/app/gestion/assets/uploads/images/resized/";
        public const string baseAdminUrl = "https://www.coachapp.example/app/gestion/helpers/";
        public const string shoppinglistUrl = "https://www.coachapp.example/app/gestion/helpers/app_shoppinglist_mail.php";
        public const string videoUrl = "https://www.coachapp.example/app/gestion/helpers/app_get_video.php";
        public const string videoThumbUrl = "https://www.coachapp.example/app/gestion/helpers/app_get_video_thumb.php";
        public const string lastConnectionUrl = "https://www.coachapp.example/app/v2/app_last_connection.php";
        public const string zendenorLastConnectionUrl = "https://www.coachapp.example/clubs/app/app_last_connection.php";
        public const string signupUrl = "https://www.coachapp.example/app/v2/app_signup.php";
        public const string loginUrl = "https://www.coachapp.example/app/v2/app_login.php";
        public const string zendenorLoginUrl = "https://www.coachapp.example/clubs/app/app_login.php";
        // Datas
        public static HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Instance field read only by the constructor to build the timeout of the static client.
        /// The value is in seconds, so 30 becomes TimeSpan.FromSeconds(30).
        /// </summary>
        private double connectionTimeout = 30;
        /// <summary>
        /// Shared static values with no assignment other than these initialisers.
        /// </summary>
        public static string tokenAbonnement = null;
        public static bool accesAutorise = false;
        // Mini profils
        public static List<MiniProfilViewModel> miniProfilViewModel = new List<MiniProfilViewModel>();
        // Principal views viewmodels
        public static MainViewModel mainViewModel;
        /// <summary>
        /// Kept as two fields so both the portrait and landscape main pages can be referenced.
        /// Nothing here assigns them.
        /// </summary>
        public static MainPage mainPage;
        public static MainPageLS mainPageLS;
        // View models
        public static ProfilViewModel profilViewModel;
        public static ProgrammesViewModel programmesViewModel;
        public static ProgrammeStartViewModel programmeStartViewModel;
        public static SeancesViewModel seancesViewModel;
        public static SeancesListeViewModel seancesListeViewModel;
        public static RecettesViewModel recettesViewModel;
        public static RecettesListeViewModel recettesListeViewModel;
        // Video fullscreen
        public static bool videoFullScreen = false;

        /**
         * App onStart, set vars 
         */
        public App()
        {
            // Must come first so that resources declared in the XAML exist before any page below
            // is created.
            InitializeComponent();
            // In the default unchecked context, the cast keeps only the low 32 bits of the tick
            // count, which can be negative. Random accepts a negative seed.
            random = new Random((int)DateTime.Now.Ticks);
            // Setup HttpClient, once: the static client outlives an App created again in the same
            // process, and a client that has sent requests refuses a new Timeout
            if (httpClient.Timeout != System.TimeSpan.FromSeconds(connectionTimeout))
                httpClient.Timeout = System.TimeSpan.FromSeconds(connectionTimeout);
            // Screen check
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Called only for the tablet idiom, which forces landscape through the platform's
                // IRotate implementation before landscapeMode is recorded.
                DependencyService.Get<IRotate>().SetOrientationLandscape();
                landscapeMode = true;
                Utils.Print("Démarrage de l'application en mode paysage Tablette");
            }
            else if (Device.Idiom == TargetIdiom.Desktop)
            {
                // Desktop takes the landscape layout without a rotation call. It also skips the
                // screen measurement below.
                landscapeMode = true;
                desktop = true;
                Utils.Print("Démarrage de l'application en mode paysage Desktop");
            }
            else
            {
                Utils.Print("Démarrage de l'application en mode portrait");
            }
            // Screen res & size
            if (!desktop)
            {
                // On desktop this block is skipped, so resWidth, resHeight, screenDensity,
                // screenWidth and screenHeight keep their default of 0.
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                resHeight = mainDisplayInfo.Height;
                resWidth = mainDisplayInfo.Width;
                screenDensity = mainDisplayInfo.Density;
                // Converts pixels to density-independent units by dividing by the density. For
                // example, a width of 1080 pixels at density 3 gives screenWidth 360.
                screenWidth = mainDisplayInfo.Width / screenDensity;
                screenHeight = mainDisplayInfo.Height / screenDensity;
                Utils.Print($"width:{resWidth} height:{resHeight} density:{screenDensity}");
                Utils.Print($"screenHeight indep. réso.: {screenHeight}");
                // Compares raw pixels, not the density-independent width. An iOS screen 750 pixels
                // wide sets lowres, while one 828 pixels wide does not.
                if (resWidth <= 768 && Device.RuntimePlatform == Device.iOS)
                {
                    lowres = true;
                }
            }
            // Headers on the static client apply to every request sent through it, so they are
            // added once. TryAddWithoutValidation skips header format parsing and returns false
            // instead of throwing.
            if (!httpClient.DefaultRequestHeaders.Contains("Accept"))
            {
                // The Accept check guards both headers, so User-Agent is added only when Accept is
                // also missing.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.2; WOW64; rv:19.0) Gecko/20100101 Firefox/19.0");
            }
            // Navigation
            MainPage = new InitialisationPage();
        }

        /// <summary>
        /// Keeps the display awake while the app runs in the foreground. Desktop is left alone.
        /// </summary>
        protected override void OnStart()
        {
            if (Device.Idiom != TargetIdiom.Desktop)
            {
                DeviceDisplay.KeepScreenOn = true;
            }
        }
        /// <summary>
        /// Releases the keep-awake request when the app goes to the background, so the device can
        /// turn its screen off as usual.
        /// </summary>
        protected override void OnSleep()
        {
            if (Device.Idiom != TargetIdiom.Desktop)
            {
                DeviceDisplay.KeepScreenOn = false;
            }
            Utils.Print("Application mise en arrière plan...");
        }

        /// <summary>
        /// Restores the keep-awake request that OnSleep cleared, so returning from the background
        /// behaves the same as the first start.
        /// </summary>
        protected override void OnResume()
        {
            if (Device.Idiom != TargetIdiom.Desktop)
            {
                DeviceDisplay.KeepScreenOn = true;
            }
        }
    }
}
