// Stand-in du téléphone (stubs/Device) : ZENRAREN n'a ici ni Android, ni iOS, ni UWP. Ce programme
// fait la part de la plateforme, et rien de plus (shared/standins.md, "The start") :
// - Device.PlatformServices : un fil principal et sa file (un SynchronizationContext y est posé) ;
//   BeginInvokeOnMainThread et StartTimer y postent ; un Ticker jamais activé (les animations
//   finissent tout de suite) ; les tailles de police nommées ; RuntimePlatform "Android" (phone,
//   tablet) ou "UWP" (desktop) ; l'idiome ; DependencyService : ressources système, IRotate,
//   IStatusBar (ce que ferait l'appareil est écrit en lignes "[device] ...") ; la langue fr-FR ;
// - crée le vrai ZENRAREN.App, le garde comme Application.Current et le démarre (SendStart) ;
// - le réseau : App.httpClient envoie chaque requête à --server, même chemin, même requête ;
// - la part du rendu : la page montrée (taille, Appearing/Disappearing), les défilements demandés
//   achevés tout de suite, les alertes et feuilles d'actions montrées et attendant une réponse ;
// - l'écran en texte, imprimé après chaque commande lue sur l'entrée standard, une par ligne :
//   tap TEXTE[ #N]|NOM, type NOM|INDICATION|TEXTE_MONTRÉ TEXTE, check NOM, answer BOUTON, back, wait MS, screen [colors], quit.
// dotnet run --project stubs/Device -- [--idiom phone|tablet|desktop] [--server URL] [--data DIR]
//   [--display LxH@DENSITE] [--offline] [--camera FICHIER] [--gallery FICHIER] [--cast NOM[,NOM]]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZENRAREN.Interfaces;

namespace ZENRAREN.Appareil
{
    static class Telephone
    {
        internal static readonly FilePrincipale file = new FilePrincipale();
        internal static int requetes;                                          // requêtes HTTP en cours
        static readonly List<object> dialogues = new List<object>();           // AlertArguments, ActionSheetArguments
        static readonly HashSet<ScrollView> defilements = new HashSet<ScrollView>();
        static Application app;
        static Page affichee;
        static InputView focalisee;
        static bool couleurs;                                                  // "screen colors" : chaque label avec la couleur de son texte
        static Size ecran;                                                     // en unités indépendantes de la densité

        static int Main(string[] args)
        {
            string Option(string nom, string defaut)
            {
                int i = Array.IndexOf(args, nom);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : defaut;
            }
            string idiome = Option("--idiom", "phone");
            var serveur = new Uri(Option("--server", "http://127.0.0.1:5080"));
            string donnees = Path.GetFullPath(Option("--data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zenraren-device")));
            var affichage = Option("--display", idiome == "tablet" ? "2560x1600@2" : idiome == "desktop" ? "1920x1080@1" : "1080x1920@3")
                .Split('x', '@').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            string Fichier(string nom) => Option(nom, null) == null ? null : Path.GetFullPath(Option(nom, null));

            // Les réglages des stand-ins des paquets, et le dossier LocalApplicationData sous --data
            Directory.CreateDirectory(donnees);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(donnees, "local")).FullName);
            Xamarin.Essentials.StandInSettings.DataDirectory = donnees;
            Xamarin.Essentials.StandInSettings.DisplayWidth = affichage[0];
            Xamarin.Essentials.StandInSettings.DisplayHeight = affichage[1];
            Xamarin.Essentials.StandInSettings.DisplayDensity = affichage[2];
            Xamarin.Essentials.StandInSettings.Offline = args.Contains("--offline");
            Xamarin.Essentials.StandInSettings.CameraFile = Fichier("--camera");
            Plugin.FilePicker.StandInSettings.GalleryFile = Fichier("--gallery");
            GoogleCast.StandInSettings.Receivers = Option("--cast", null)?.Split(',');
            ecran = new Size(affichage[0] / affichage[2], affichage[1] / affichage[2]);

            // La plateforme, réglée en français comme le téléphone d'un utilisateur de l'app
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture
                = CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            file.Fil = Environment.CurrentManagedThreadId;
            Device.PlatformServices = new Services(idiome == "desktop" ? Device.UWP : Device.Android);
            Device.SetIdiom(idiome == "tablet" ? TargetIdiom.Tablet : idiome == "desktop" ? TargetIdiom.Desktop : TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Ressources());
            DependencyService.RegisterSingleton<IRotate>(new Orientation());
            DependencyService.RegisterSingleton<IStatusBar>(new BarreDEtat());
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogues, Page.AlertSignalName, (p, a) => dialogues.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogues, Page.ActionSheetSignalName, (p, a) => dialogues.Add(a));

            file.Post(_ => Demarre(serveur), null);
            new Thread(Commandes) { IsBackground = true }.Start();
            file.Boucle();
            return 0;
        }

        // Comme le lanceur : l'application, son réseau, sa page, son démarrage
        static void Demarre(Uri serveur)
        {
            App.httpClient = new HttpClient(new Reseau(serveur));
            app = new App();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) file.Post(_ => Affiche(), null); };
            app.ModalPushed += (s, e) => file.Post(_ => Affiche(), null);
            app.ModalPopped += (s, e) => file.Post(_ => Affiche(), null);
            app.DescendantAdded += (s, e) => Branche(e.Element);
            Affiche();
            app.SendStart();
        }

        static Page Haut() => app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;

        static Page PageAffichee(Page p = null)
        {
            p = p ?? Haut();
            while (p is IPageContainer<Page> c && c.CurrentPage != null)
                p = c.CurrentPage;
            return p;
        }

        // Ce que fait le rendu d'une page montrée : branchée, à la taille de l'écran, apparue
        static void Affiche()
        {
            var haut = Haut();
            if (haut == affichee)
                return;
            // Une page qui s'en va (remplacée, ou modale fermée) : son dernier aspect, sans les
            // dialogues, qui restent ouverts par-dessus la suivante
            if (affichee != null && affichee != app.MainPage && !app.NavigationProxy.ModalStack.Contains(affichee))
                Console.Write(Ecran(affichee, false));
            BrancheTout(haut);
            focalisee?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focalisee = null;
            affichee?.SendDisappearing();
            affichee = haut;
            haut.Layout(new Rectangle(0, 0, ecran.Width, ecran.Height));
            haut.SendAppearing();
        }

        static void BrancheTout(Element e)
        {
            Branche(e);
            foreach (var enfant in e.LogicalChildren)
                BrancheTout(enfant);
        }

        static void Branche(Element e)
        {
            if (e is Page page)
                page.IsPlatformEnabled = true;
            if (e is ScrollView sv && defilements.Add(sv))
            {
                // The requested position is never applied: ScrollToAsync completes at once while
                // ScrollX and ScrollY keep their old values, whereas a platform renderer moves the
                // content before it reports the scroll finished.
                sv.ScrollToRequested += (s, a) => ((ScrollView)s).SendScrollFinished();
                sv.SendScrollFinished();
            }
        }

        internal static void Tourne(bool paysage)
        {
            if (paysage != ecran.Width > ecran.Height)
            {
                ecran = new Size(ecran.Height, ecran.Width);
                affichee?.Layout(new Rectangle(0, 0, ecran.Width, ecran.Height));
            }
        }

        // Les commandes, lues hors du fil principal ; chacune s'y exécute, puis l'écran est imprimé
        static void Commandes()
        {
            Attends();
            Imprime();
            string ligne;
            while ((ligne = Console.In.ReadLine()) != null)
            {
                ligne = ligne.Trim();
                if (ligne.Length == 0 || ligne.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + ligne);
                int espace = ligne.IndexOf(' ');
                string verbe = espace < 0 ? ligne : ligne.Substring(0, espace);
                string reste = espace < 0 ? "" : ligne.Substring(espace + 1).Trim();
                if (verbe == "quit")
                    break;
                couleurs = verbe == "screen" && reste == "colors";
                bool fin = false;
                if (verbe == "wait")
                    Thread.Sleep(int.Parse(reste));
                else if (verbe != "screen")
                    file.Send(_ => fin = Execute(verbe, reste), null);
                if (fin)
                    break;
                Attends();
                Imprime();
            }
            Environment.Exit(0);
        }

        // Attend que la file soit au repos : rien à exécuter, aucune requête en cours, aucune
        // méthode async void en cours (sauf celles qui attendent un dialogue, ou plus rien depuis 5 s)
        static void Attends()
        {
            long debut = Environment.TickCount64, calme = -1;
            while (Environment.TickCount64 - debut < 30000)
            {
                long t = Environment.TickCount64;
                bool repos = Volatile.Read(ref file.Travaux) == 0 && Volatile.Read(ref requetes) == 0
                    && (Volatile.Read(ref file.Operations) <= 0 || dialogues.Count > 0 || t - Volatile.Read(ref file.Dernier) >= 5000);
                if (!repos)
                    calme = -1;
                else if (calme < 0)
                    calme = t;
                else if (t - calme >= 300)
                    return;
                Thread.Sleep(20);
            }
        }

        static void Imprime()
        {
            string texte = null;
            file.Send(_ => texte = Ecran(Haut(), true), null);
            Console.Write(texte);
        }

        static bool Execute(string verbe, string reste)
        {
            switch (verbe)
            {
                case "tap": Touche(reste); break;
                case "type": Saisit(reste); break;
                case "check": Coche(reste); break;
                case "answer": Repond(reste); break;
                case "back": return Retour();
                default: Console.WriteLine("[device] unknown command: " + verbe); break;
            }
            return false;
        }

        static void Touche(string quoi)
        {
            if (dialogues.Count > 0)
            {
                Console.WriteLine("[device] a dialog is open: answer it first");
                return;
            }
            var vu = Cherche(Elements(PageAffichee()), quoi);
            if (vu == null)
            {
                Console.WriteLine("[device] nothing to tap: " + quoi);
                return;
            }
            if (vu.E is VisualElement cible && !cible.IsEnabled)
            {
                Console.WriteLine("[device] disabled: " + quoi);
                return;
            }
            // En remontant l'arbre : à chaque niveau, d'abord ce qui est posé par-dessus dans la même
            // case d'une Grid (comme la BoxView transparente d'un onglet), puis l'élément lui-même
            for (Element x = vu.E; x != null && !(x is Page); x = x.Parent)
            {
                var reaction = (x.Parent is Grid g && x is View v ? Dessus(g, v) : null) ?? Reaction(x, vu.E);
                if (reaction != null)
                {
                    reaction();
                    return;
                }
            }
            Console.WriteLine("[device] nothing reacts to a tap on: " + quoi);
        }

        static Action Reaction(Element x, Element touche)
        {
            if (x is Button b)
                return () => { b.SendPressed(); b.SendReleased(); b.SendClicked(); };
            if (x is ImageButton ib)
                return () => { ib.SendPressed(); ib.SendReleased(); ib.SendClicked(); };
            var gestes = x is View v ? v.GestureRecognizers : x is GestureElement g ? g.GestureRecognizers : null;
            var tape = gestes?.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired == 1);
            if (tape == null)
                return null;
            return () => tape.SendTapped(x as View ?? touche.Parent?.Parent as View);
        }

        static Action Dessus(Grid grille, View vue)
        {
            bool Croise(int a, int n, int b, int m) => a < b + m && b < a + n;
            var enfants = grille.Children.ToList();
            for (int i = enfants.Count - 1; i > enfants.IndexOf(vue); i--)
            {
                var w = enfants[i];
                // Ce qui est calé sur un bord de la case (Start, End : un bouton dans un coin) ne couvre pas le reste
                if (w.IsVisible && !w.InputTransparent && !new[] { w.HorizontalOptions.Alignment, w.VerticalOptions.Alignment }
                        .Any(a => a == LayoutAlignment.Start || a == LayoutAlignment.End)
                    && Croise(Grid.GetRow(w), Grid.GetRowSpan(w), Grid.GetRow(vue), Grid.GetRowSpan(vue))
                    && Croise(Grid.GetColumn(w), Grid.GetColumnSpan(w), Grid.GetColumn(vue), Grid.GetColumnSpan(vue))
                    && Reaction(w, w) is Action reaction)
                    return reaction;
            }
            return null;
        }

        static void Saisit(string reste)
        {
            InputView entree = null;
            string cle = "";
            foreach (var vu in Elements(PageAffichee()))
                // L'entrée par son nom, son indication ou le texte qu'elle montre (une entrée sans nom ni indication)
                foreach (var c in vu.E is InputView iv ? new[] { iv.StyleId, iv.Placeholder, iv.Text } : new string[0])
                    if (!string.IsNullOrEmpty(c) && c.Length > cle.Length && (reste == c || reste.StartsWith(c + " ")))
                    {
                        entree = (InputView)vu.E;
                        cle = c;
                    }
            if (entree == null)
            {
                Console.WriteLine("[device] no entry: " + reste);
                return;
            }
            if (focalisee != null && focalisee != entree)
                focalisee.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focalisee = entree;
            entree.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole text is set in one step, so a handler sees a single TextChanged from the
            // old text to the new one rather than one per typed character as with a keyboard;
            // Completed is never raised, since no Return key is pressed.
            entree.SetValueFromRenderer(InputView.TextProperty, reste.Length > cle.Length ? reste.Substring(cle.Length + 1) : "");
        }

        static void Coche(string nom)
        {
            var boite = Elements(PageAffichee()).Select(v => v.E).OfType<CheckBox>().FirstOrDefault(c => c.StyleId == nom);
            if (boite == null)
                Console.WriteLine("[device] no check box: " + nom);
            else
                boite.SetValueFromRenderer(CheckBox.IsCheckedProperty, !boite.IsChecked);
        }

        static void Repond(string bouton)
        {
            var d = dialogues.LastOrDefault();
            if (d is AlertArguments a && (bouton == a.Accept || bouton == a.Cancel))
            {
                dialogues.Remove(a);
                a.SetResult(bouton == a.Accept);
            }
            else if (d is ActionSheetArguments f && (f.Buttons.Contains(bouton) || bouton == f.Cancel || bouton == f.Destruction))
            {
                dialogues.Remove(f);
                f.SetResult(bouton);
            }
            else
                Console.WriteLine(d == null ? "[device] no dialog open" : "[device] the dialog has no button: " + bouton);
        }

        // Le bouton retour d'Android : ferme le dialogue ouvert, sinon va à la page du haut ;
        // non traité, l'application quitte l'écran et l'appareil s'arrête
        static bool Retour()
        {
            var d = dialogues.LastOrDefault();
            if (d != null)
            {
                dialogues.Remove(d);
                if (d is AlertArguments a)
                    a.SetResult(false);
                else
                    ((ActionSheetArguments)d).SetResult(null);
                return false;
            }
            if (Haut().SendBackButtonPressed())
                return false;
            Console.WriteLine("[device] back: the app leaves the screen");
            app.SendSleep();
            return true;
        }

        // L'écran en texte
        class Vu
        {
            public Element E;
            public string Texte, Ligne;
        }

        static string Ecran(Page haut, bool avecDialogues)
        {
            var p = PageAffichee(haut);
            var sb = new StringBuilder();
            sb.AppendLine("== " + p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : ": " + p.Title) + " ==");
            foreach (var vu in Elements(p).Where(v => v.Ligne != null))
                sb.AppendLine(vu.Ligne);
            foreach (var d in avecDialogues ? dialogues : new List<object>())
                if (d is AlertArguments a)
                    sb.AppendLine(Ligne("alert", null, a.Title + "\n" + a.Message) + "\n    " + (a.Accept == null ? "" : "[" + a.Accept + "] ") + "[" + a.Cancel + "]");
                else if (d is ActionSheetArguments f)
                    sb.AppendLine(Ligne("sheet", null, f.Title) + "\n    "
                        + string.Join(" ", new[] { f.Destruction }.Concat(f.Buttons).Append(f.Cancel).Where(x => x != null).Select(x => "[" + x + "]")));
            sb.AppendLine("== end ==");
            return sb.ToString();
        }

        static string Ligne(string genre, Element e, string texte) =>
            genre + (string.IsNullOrEmpty(e?.StyleId) ? "" : " #" + e.StyleId) + (string.IsNullOrEmpty(texte) ? "" : ": "
                + string.Join("\n", texte.Trim().Split('\n').Select((x, i) => (i == 0 || x.Trim().Length == 0 ? "" : "    ") + x.TrimEnd())));

        static List<Vu> Elements(Page page)
        {
            var vus = new List<Vu>();
            Parcourt(page, vus);
            return vus;
        }

        static void Parcourt(Element e, List<Vu> vus)
        {
            if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0))
                return;
            void Ajoute(string genre, string texte, string montre = null) =>
                vus.Add(new Vu { E = e, Texte = texte, Ligne = Ligne(genre, e, montre ?? texte) });
            switch (e)
            {
                case Label l when l.FormattedText != null:
                    foreach (var s in l.FormattedText.Spans)
                        vus.Add(new Vu { E = s, Texte = s.Text });
                    Ajoute("label", string.Concat(l.FormattedText.Spans.Select(s => s.Text)));
                    return;
                case Label l:
                    if (!string.IsNullOrEmpty(l.Text))
                        Ajoute("label", l.Text, couleurs ? l.Text + " (" + l.TextColor.ToHex() + ")" : null);
                    return;
                case Button b:
                    Ajoute("button", b.Text, b.Text ?? (b.ImageSource == null ? null : "image " + Image(b.ImageSource)));
                    return;
                case ImageButton ib:
                    Ajoute("imagebutton", Image(ib.Source));
                    return;
                case InputView iv:
                    Ajoute(iv is Entry ? "entry" : "editor", iv.Text, string.IsNullOrEmpty(iv.Text) ? "(" + iv.Placeholder + ")"
                        : iv is Entry en && en.IsPassword ? new string('•', iv.Text.Length) : iv.Text);
                    return;
                case CheckBox c:
                    Ajoute("checkbox", null, c.IsChecked ? "[x]" : "[ ]");
                    return;
                case Image i:
                    Ajoute("image", Image(i.Source));
                    return;
                case Slider s:
                    Ajoute("slider", null, FormattableString.Invariant($"{s.Value} ({s.Minimum}-{s.Maximum})"));
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning)
                        Ajoute("activity", null, "running");
                    return;
                case MediaElement m:
                    Ajoute("video", null, m.Source + (m.Duration == null ? "" : $" ({m.Position:mm\\:ss} / {m.Duration:mm\\:ss})"));
                    return;
            }
            foreach (var enfant in e.LogicalChildren)
                Parcourt(enfant, vus);
        }

        // "TEXTE #N" : le N-ième des éléments qui portent ce texte (deux boutons "Contacter"...)
        static Vu Cherche(List<Vu> vus, string quoi) =>
            vus.FirstOrDefault(v => v.Texte?.Trim() == quoi || v.E.StyleId == quoi || (v.E is InputView iv && iv.Placeholder == quoi))
            ?? (quoi.LastIndexOf(" #") is int i && i > 0 && int.TryParse(quoi.Substring(i + 2), out int n)
                ? vus.Where(v => v.Texte?.Trim() == quoi.Substring(0, i)).ElementAtOrDefault(n - 1) : null)
            ?? vus.FirstOrDefault(v => v.Texte != null && v.Texte.Contains(quoi));

        // Une image : son nom de ressource (marqué s'il manque à l'assemblage), son fichier ou son URL
        static string Image(ImageSource source)
        {
            switch (source)
            {
                case null: return "(none)";
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case StreamImageSource s:
                    string nom = null;
                    Assembly assemblage = null;
                    void Fouille(object cible, int profondeur)
                    {
                        if (cible == null || profondeur > 3)
                            return;
                        foreach (var champ in cible.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            switch (champ.GetValue(cible))
                            {
                                case string t: nom = t; break;
                                case Assembly a: assemblage = a; break;
                                case Delegate d: Fouille(d.Target, profondeur + 1); break;
                            }
                    }
                    Fouille(s.Stream?.Target, 0);
                    return nom == null ? "(stream)" : nom + (assemblage?.GetManifestResourceInfo(nom) == null ? " (missing)" : "");
            }
            return source.ToString();
        }
    }

    // Le fil principal et sa file ; compte les travaux en attente et les méthodes async void en cours
    class FilePrincipale : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback f, object etat, bool minuterie)> file =
            new BlockingCollection<(SendOrPostCallback, object, bool)>();
        public int Fil, Travaux, Operations;
        public long Dernier = Environment.TickCount64;

        public override void Post(SendOrPostCallback f, object etat) => Ajoute(f, etat, false);

        public void Ajoute(SendOrPostCallback f, object etat, bool minuterie)
        {
            if (!minuterie)
                Interlocked.Increment(ref Travaux);
            file.Add((f, etat, minuterie));
        }

        public override void Send(SendOrPostCallback f, object etat)
        {
            if (Environment.CurrentManagedThreadId == Fil)
            {
                f(etat);
                return;
            }
            using (var fait = new ManualResetEventSlim())
            {
                Post(_ => { try { f(etat); } finally { fait.Set(); } }, null);
                fait.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
        public override SynchronizationContext CreateCopy() => this;

        public void Boucle()
        {
            SetSynchronizationContext(this);
            foreach (var (f, etat, minuterie) in file.GetConsumingEnumerable())
            {
                try
                {
                    f(etat);
                }
                catch (Exception e)
                {
                    // Une exception non rattrapée sur le fil principal arrête l'application, comme sur le téléphone
                    Console.WriteLine("[device] the app crashed: " + e);
                    Environment.Exit(1);
                }
                finally
                {
                    if (!minuterie)
                    {
                        Volatile.Write(ref Dernier, Environment.TickCount64);
                        Interlocked.Decrement(ref Travaux);
                    }
                }
            }
        }
    }

    class Services : IPlatformServices
    {
        readonly string plateforme;
        readonly HashSet<Timer> minuteries = new HashSet<Timer>();
        FilePrincipale File => Telephone.file;

        public Services(string plateforme) { this.plateforme = plateforme; }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != File.Fil;
        /// <summary>
        /// Always Light, whereas a device reports Dark when the user has chosen the dark system
        /// theme, so AppThemeBinding values and theme checks only ever take their light branch
        /// here.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => plateforme;
        public void BeginInvokeOnMainThread(Action action) => File.Post(_ => action(), null);
        public Ticker CreateTicker() => new TickerArrete();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new Stockage(Path.Combine(Xamarin.Essentials.StandInSettings.DataDirectory, "isolated"));
        /// <summary>
        /// Only prints the URI; on a device Device.OpenUri hands it to the system, which opens the
        /// matching app such as a browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[device] open " + uri);
        public void QuitApplication() { Console.WriteLine("[device] the app quits"); Environment.Exit(0); }
        /// <summary>
        /// Ignores both constraints and the view's content: the size is WidthRequest by
        /// HeightRequest with unset (-1) requests clamped to 0, so a Label with text but no size
        /// request measures 0 by 0, whereas a platform renderer measures its native text or image.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement v, double l, double h) => new SizeRequest(new Size(Math.Max(0, v.WidthRequest), Math.Max(0, v.HeightRequest)));

        public double GetNamedSize(NamedSize taille, Type type, bool anciennes)
        {
            switch (taille)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Downloads go through App.httpClient and so through Reseau to --server; the status is not
        /// checked, so an error response's body comes back as the image stream, where the platform
        /// implementations return null for an unsuccessful status.
        /// </summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken annulation) =>
            await (await App.httpClient.GetAsync(uri, annulation)).Content.ReadAsStreamAsync();

        // Chaque échéance est postée sur la file ; la minuterie repart tant que le rappel rend true
        public void StartTimer(TimeSpan intervalle, Func<bool> rappel)
        {
            Timer t = null;
            t = new Timer(_ => File.Ajoute(__ =>
            {
                if (rappel())
                    t.Change(intervalle, Timeout.InfiniteTimeSpan);
                else
                    lock (minuteries) { minuteries.Remove(t); t.Dispose(); }
            }, null, true));
            lock (minuteries)
                minuteries.Add(t);
            t.Change(intervalle, Timeout.InfiniteTimeSpan);
        }
    }

    // Le stockage isolé de l'application (cache d'images de UriImageSource), sous --data
    class Stockage : IIsolatedStorageFile
    {
        readonly string racine;

        public Stockage(string racine) { this.racine = Directory.CreateDirectory(racine).FullName; }

        string Chemin(string chemin) => Path.Combine(racine, chemin);
        public Task CreateDirectoryAsync(string chemin) => Task.FromResult(Directory.CreateDirectory(Chemin(chemin)));
        public Task<bool> GetDirectoryExistsAsync(string chemin) => Task.FromResult(Directory.Exists(Chemin(chemin)));
        public Task<bool> GetFileExistsAsync(string chemin) => Task.FromResult(File.Exists(Chemin(chemin)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string chemin) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Chemin(chemin))));
        public Task<Stream> OpenFileAsync(string chemin, FileMode mode, FileAccess acces) => OpenFileAsync(chemin, mode, acces, FileShare.Read);
        public Task<Stream> OpenFileAsync(string chemin, FileMode mode, FileAccess acces, FileShare partage) =>
            Task.FromResult<Stream>(new FileStream(Chemin(chemin), mode, acces, partage));
    }

    // Jamais activé : les animations (FadeTo...) finissent tout de suite
    class TickerArrete : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class Ressources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, whereas each platform supplies the Device.Styles entries
        /// (TitleStyle, BodyStyle and the like); DynamicResource references to those keys find
        /// nothing here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class Orientation : IRotate
    {
        public void SetOrientationLandscape() { Console.WriteLine("[device] rotate to landscape"); Telephone.Tourne(true); }
        public void SetOrientationPortrait() { Console.WriteLine("[device] rotate to portrait"); Telephone.Tourne(false); }
    }

    class BarreDEtat : IStatusBar
    {
        public void HideStatusBar() => Console.WriteLine("[device] status bar hidden");
        public void ShowStatusBar() => Console.WriteLine("[device] status bar shown");
    }

    // Le réseau du téléphone : chaque requête va à --server, même chemin et même requête
    class Reseau : DelegatingHandler
    {
        readonly Uri serveur;

        public Reseau(Uri serveur) : base(new HttpClientHandler()) { this.serveur = serveur; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage requete, CancellationToken annulation)
        {
            if (Xamarin.Essentials.StandInSettings.Offline)
                throw new HttpRequestException("no network (--offline)");
            // Only the path and query of the URL the app built are kept; scheme, host and port are
            // replaced by those of --server, e.g. a request for /a/b?c=1 on any host reaches
            // --server at /a/b?c=1, where a phone would contact the host named in the URL.
            requete.RequestUri = new Uri(serveur, requete.RequestUri.PathAndQuery);
            Interlocked.Increment(ref Telephone.requetes);
            try
            {
                return await base.SendAsync(requete, annulation).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Decrement(ref Telephone.requetes);
            }
        }
    }
}
