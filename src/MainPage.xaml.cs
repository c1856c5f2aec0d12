/*
 * Hosts the app's four tabs as stacked StackLayouts, each child list acting as a navigation stack
 * whose child 0 is the tab root. ShowTab switches stacks and resets the stack it lands on,
 * OpenContent pushes a view and OnBackPage pops it, with previousContentView holding the views
 * under the top one. canInteract is cleared while the loader shows and set again only by
 * HideLoader, so callers that bypass the loader must pass forceOpen. Scrolling near the bottom
 * asks the list view models for more content.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.FancyFrame;
using ZENRAREN.ViewModels;
using ZENRAREN.Models;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;
using ZENRAREN.Views;
using Newtonsoft.Json;

namespace ZENRAREN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Plays no part in navigation here: pages are tracked through the stacks and
        /// previousContentView.
        /// </summary>
        private List<PageView> navigationHierarchy     = new List<PageView>();
        public  ScrollView     mainScrollView          = null;
        /// <summary>
        /// False between ShowLoader and HideLoader; ShowTab and OpenContent quietly return while it
        /// is false.
        /// </summary>
        public  bool           canInteract             = true;
        /// <summary>
        /// Cleared during OnBackPage so a pop cannot trigger the bottom-of-scroll load.
        /// </summary>
        public  bool           canRefresh              = true;
        public  int            currentTab;
        private ContentView    currentContentView      = null;
        /// <summary>
        /// Entry k is the view that was current when child k+1 was pushed, so OnBackPage can
        /// restore it by index.
        /// </summary>
        private List<ContentView> previousContentView  = new List<ContentView>();
        private bool           firstLoad               = true;
        private bool           isRoot                  = false;
        /// <summary>
        /// Set per ShowTab call: the target stack is the one already showing.
        /// </summary>
        private bool           sameStack               = false;
        private StackLayout    currentStack            = null;
        private StackLayout    previousStack           = null;
        private PageView       currentPageView         = null;
        /// <summary>
        /// Kept so ShowTab can remove its video when a tab is shown from its root.
        /// </summary>
        private SeanceView     dernierScriptSeance     = null;

        public MainPage() {
            InitializeComponent();
            // ---
            NavigationPage.SetHasNavigationBar(this, false);
            // ---
            App.mainPage                = this;
            BindingContext              = new MainViewModel();
            mainScrollView              = MainScrollView;
            // ---
            ShowTab(MainViewModel.tabNavigation[0], false);
        }

        /// <summary>
        /// On the first call it only fills Tab1; later calls either trim the target stack back to
        /// its root or add the page to a root stack, fading it in while the scroll resets.
        /// </summary>
        public async Task ShowTab(PageView pageView, bool hidden = false) {
            if (!canInteract) { return; }
            currentPageView = pageView;
            // ---
            // On affiche la premier page.
            if(firstLoad) {
                currentStack           = Tab1;
                currentStack.Children.Add(pageView.contentView);
                currentStack.IsVisible = true;
                // ---
                firstLoad              = false;
                currentContentView     = pageView.contentView;
                OnContentAppearing(currentContentView);
                return;
            }

            // Back history is not kept across tab switches.
            previousContentView.Clear();
            previousStack           = currentStack;
            currentStack            = _GetLayout(pageView.category);
            sameStack               = currentStack == previousStack;
            // Fewer than two children means nothing has been pushed on this tab.
            isRoot                  = currentStack.Children.Count < 2;

            // On bloque les interactions utilisateur.
            if(sameStack && isRoot) { return; }
            canInteract             = false;
            await ShowLoader(false);

            // A deeper stack is reset: every child above index 0 goes and the root is shown again.
            if(!isRoot) {
                for(int i = currentStack.Children.Count-1;i > 0;i--) { currentStack.Children.RemoveAt(i); }
               // ---
               currentStack.Children[0].IsVisible = true;
               currentStack.Opacity = 0;
               currentStack.IsVisible = true;
               // ---
               currentContentView   = pageView.contentView;
               OnContentAppearing(currentContentView);
               await MainScrollView.ScrollToAsync(0,0,false);
               // ---
               currentStack.Opacity = 1;
               // When the target is the tab already showing, its stack must stay visible.
               if(!sameStack) { previousStack.IsVisible = false; }
            }

            else {
                // ---
                // This will call onDisappearing of last VideoPlayerView and clean the memory
                if(dernierScriptSeance != null) { dernierScriptSeance.RemoveVideo(); dernierScriptSeance = null; }
                // ---
                currentStack.Children.Add(pageView.contentView);
                // ---
                currentContentView      = pageView.contentView;
                currentStack.Opacity    = 0;
                currentStack.IsVisible  = true;
                OnContentAppearing(currentContentView);
                await MainScrollView.ScrollToAsync(0,0,false);
                // hidden hides the root, which leaves the added page as the one on screen.
                if(hidden) { currentStack.Children[0].IsVisible = false; }
                // ---
                previousStack.IsVisible = false;
                // ---
                currentStack.Opacity    = 1;
            }

            // On affiche la page principal à l'écran
            if(!hidden) { await HideLoader(); }
        }

        /// <summary>
        /// forceOpen skips both the canInteract check and ShowLoader, for callers that already run
        /// under the loader.
        /// </summary>
        public async void OpenContent(ContentView contentView, int category, bool spinner=false, bool closeLoader=true, bool bypassLoaderAtStart = false, bool forceOpen = false) {
            if(!canInteract && !forceOpen) { return; }
            // ---
            canInteract                 = false;
            if(!forceOpen) { await ShowLoader(spinner); }
            // ---
            // We save the previous Content and Add the new content
            previousContentView.Add(currentContentView);
            PageView pageView           = new PageView(contentView, category, 0);
            currentPageView             = pageView;
            // ---
            currentContentView          = contentView;
            currentStack                = _GetLayout(category);
            // Taken before the add, so it indexes the view that becomes hidden under the new one.
            int lastChild               = currentStack.Children.Count-1;
            // ---
            await                         MainScrollView.ScrollToAsync(0,0,false);
            currentStack.Children.Add(pageView.contentView);
            OnContentAppearing(currentContentView);
            // Only the new top child stays visible; OnBackPage reverses this.
            currentStack.Children[lastChild].IsVisible = false;
            if(closeLoader) { await HideLoader(); }

            // Remembered so that the next ShowTab from a root can remove its video.
            if(contentView is SeanceView) { dernierScriptSeance = (SeanceView)contentView; }
        }

        // Ouverture silencieuse de la page programme
        public async void ShowProgrammeSilently(int id) {
            // forceOpen is true below because the loader may still hold canInteract at false after
            // the tab change.
            await App.mainViewModel.ChangeTab(2,true);
            OpenContent(new ProgrammeStartView(id),2, false, true, false, true);
        }

        // Ouverture silencieuse de la page séance
        public async void ShowSeanceSilently(int id) {
           await App.mainViewModel.ChangeTab(3,true);
           OpenContent(new SeanceView(id),3, false, true, false, true);
        }

        public async void ShowRecetteSilently(int id) {
           await App.mainViewModel.ChangeTab(4, true);
           OpenContent(new RecetteView(id),4,false,true,false, true);
        }

        // Display the app loader
        public async Task ShowLoader(bool spinner=false) {
            // Covers the screen; spinner chooses whether the spinning indicator runs.
            LoadingIndicator.IsVisible      = true;
            SpinningIndicator.IsRunning     = spinner;
            // Waits 100 ms before the caller goes on with the layout changes.
            await Task.Delay(100);
        }

        // Close the app loader
        public async Task HideLoader() {
            // Without access the loader stays up and canInteract stays false, so navigation stays
            // blocked.
            if(!App.accesAutorise) { return; }
            await Task.Delay(100);
            LoadingIndicator.IsVisible      = false;
            canInteract                     = true;
        }

        public void DisplayLogoBar(bool status) {
            LogoBar.IsVisible               = status;
        }

        public void DisplayTabs(bool status) {
            Tabs.IsVisible                  = status;
        }

        // Pour retourner le layout correspondant au tab
        private StackLayout _GetLayout(int category) {
            // Side effect: every layout lookup also updates the public currentTab.
            currentTab      = category;
            switch(category) {
                case 2      : return Tab2;
                case 3      : return Tab3;
                case 4      : return Tab4;
                // Any category other than 2, 3 or 4, including 1 and 0, maps to Tab1.
                default     : return Tab1;
            }
        }

        // Page precedente
        public async void OnBackPage() {
            canRefresh          = false;
            // With only the root left (lastChild 0) there is nothing to pop.
            int lastChild = currentStack.Children.Count-1;
            if(lastChild < 1) { canRefresh = true; return; }
            currentStack.Children[lastChild].IsVisible = false;
            currentStack.Children.RemoveAt(lastChild);
            currentStack.Children[lastChild-1].IsVisible = true;
            // Example: root at 0 and A pushed at 1 gives history [root]; popping A reads index 0
            // and gets root back.
            currentContentView  = previousContentView[lastChild-1];
            previousContentView.RemoveAt(lastChild-1);
            OnContentAppearing(currentContentView);
            canRefresh          = true;
        }
        protected override bool OnBackButtonPressed(){
            OnBackPage();
            // Returning true consumes the hardware back button, so the page itself is never
            // popped.
            return true;
        }

        private void OnContentAppearing(ContentView contentView) { Models.Utils.Print($"Apparition du contenu {contentView}"); }
        private void OnContentDisappearing(ContentView contentView) { }

        // On detecte quand on scroll tout en bas pour l'auto scroll.
        private void OnScrollViewScrolled(object sender, ScrolledEventArgs e) {
            // Fires within 10 units of the bottom: with content 2000 high and a view 800 high, any
            // ScrollY from 1190 on triggers loading.
            if(MainScrollView.ContentSize.Height - MainScrollView.Height - 10 <= e.ScrollY && canRefresh) {
                if(currentContentView is SeancesListeView)  { App.seancesListeViewModel.LoadContent(); }
                if(currentContentView is RecettesListeView) { App.recettesListeViewModel.LoadContent(); }
            }

        }
    }
}
