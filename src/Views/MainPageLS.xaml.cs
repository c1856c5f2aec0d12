/*
 * A landscape main page that keeps four StackLayout tabs, each holding a stack of ContentViews:
 * child 0 is the tab's root and later children are views pushed on top. ShowTab switches tabs or
 * resets a tab back to its root, OpenContent pushes a view onto a tab and hides the view beneath
 * it, and OnBackPage pops the top view. While ShowLoader's overlay is up, canInteract is false,
 * and within this class only HideLoader sets it back to true, so unforced calls made during a
 * transition are dropped. Each newly displayed view scrolls the page back to the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;
using ZENRAREN.Models;
namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageLS : ContentPage
    {
        public ScrollView mainScrollView;
        public int currentTab;
        /// <summary>
        /// Gate checked by ShowTab and OpenContent; it stays false from a transition's start until
        /// HideLoader completes.
        /// </summary>
        public bool canInteract = true;

        private List<PageView> navigationHierarchy = new List<PageView>();
        public bool canRefresh = true;
        private ContentView currentContentView;
        private bool isRoot;
        private bool sameStack;
        private StackLayout currentStack;
        private StackLayout previousStack;
        /// <summary>
        /// Views that were current before each OpenContent push; ShowTab clears it on every call
        /// after the first, and OnBackPage restores entries from it.
        /// </summary>
        private List<ContentView> previousContentView = new List<ContentView>();

        private bool firstLoad = true;
        private PageView currentPageView;
        /// <summary>
        /// Last opened seance views, kept so their video can be removed when ShowTab appends a view
        /// to a tab holding fewer than two children.
        /// </summary>
        private SeanceViewDesktop dernierScriptSeance;
        private SeanceViewLS dernierScriptSeanceLS;

        public MainPageLS()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            App.mainPageLS = this;
            BindingContext = new MainViewModel();
            mainScrollView = MainScrollView;

            // On desktop the logo bar is hidden and the scroll bar uses its default visibility.
            if (Device.Idiom == TargetIdiom.Desktop)
            {
                LogoBar.IsVisible = false;
                MainScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
            }

            // With firstLoad still true, this call reaches no await, so Tab1 holds the first tab's
            // view before the constructor returns.
            ShowTab(MainViewModel.tabNavigation[0], false);
        }

        public async Task ShowTab(PageView pageView, bool hidden = false)
        {
            if (!canInteract)
                return;

            currentPageView = pageView;

            // The first call skips the loader entirely, so canInteract is never cleared here.
            if (firstLoad)
            {
                currentStack = Tab1;
                currentStack.Children.Add(pageView.contentView);
                currentStack.IsVisible = true;

                firstLoad = false;

                currentContentView = pageView.contentView;
                OnContentAppearing(currentContentView);
            }
            else
            {
                previousContentView.Clear();

                previousStack = currentStack;
                currentStack = _GetLayout(pageView.category);
                sameStack = currentStack == previousStack;
                // Example: a tab holding its root plus one pushed view has Count 2, so isRoot is
                // false and the pushed view is removed below.
                isRoot = currentStack.Children.Count < 2;

                // Re-selecting the current tab while it shows only its root does nothing; this
                // returns before canInteract is cleared, so nothing is left locked.
                if (sameStack && isRoot)
                    return;

                canInteract = false;
                
                await ShowLoader();               

                if (!isRoot)
                {
                    // Removing from the top down to index 1 keeps the remaining indices valid and
                    // leaves only the root.
                    for (int i = currentStack.Children.Count - 1; i > 0; i--)
                    {
                        currentStack.Children.RemoveAt(i);
                    }

                    currentStack.Children[0].IsVisible = true;
                    // The stack stays transparent while its content and visibility change, then
                    // becomes opaque once it is ready.
                    currentStack.Opacity = 0;
                    currentStack.IsVisible = true;

                    currentContentView = pageView.contentView;
                    OnContentAppearing(currentContentView);

                    currentStack.Opacity = 1;

                    // When the same tab is reset, previousStack is currentStack, so hiding it
                    // would hide the tab just shown.
                    if(!sameStack)
                        previousStack.IsVisible = false;
                }
                else
                {
                    if(dernierScriptSeance != null)
                    {
                        dernierScriptSeance.RemoveVideo();
                        dernierScriptSeance = null;
                    }
                    if(dernierScriptSeanceLS != null)
                    {
                        dernierScriptSeanceLS.RemoveVideo();
                        dernierScriptSeanceLS = null;
                    }

                    currentStack.Children.Add(pageView.contentView);
                    currentContentView = pageView.contentView;

                    currentStack.Opacity = 0;
                    currentStack.IsVisible = true;

                    OnContentAppearing(currentContentView);

                    // With hidden set, the tab's root is hidden so only the appended view shows.
                    if (hidden)
                        currentStack.Children[0].IsVisible = false;

                    previousStack.IsVisible = false;
                    currentStack.Opacity = 1;

                    
                }                

                // When hidden is true the overlay stays up and canInteract stays false until
                // something else calls HideLoader.
                if(!hidden)
                    await HideLoader();
            }

            
        }
        
        
        /// <summary>
        /// async void, so callers cannot await it. forceOpen bypasses the canInteract gate and
        /// skips ShowLoader, but canInteract is still cleared and is restored only if closeLoader
        /// is true.
        /// </summary>
        public async void OpenContent(ContentView contentView, int category, bool spinner = false, bool closeLoader = true, bool bypassLoaderAtStart = false, bool forceOpen = false)
        {
            if (!canInteract && !forceOpen)
                return;

            canInteract = false;

            if(!forceOpen)
                await ShowLoader(spinner);
            
            previousContentView.Add(currentContentView);

            PageView pageView = new PageView(contentView, category);
            currentPageView = pageView;

            currentContentView = contentView;

            currentStack = _GetLayout(category);

            // Index of the current top view before the push. Example: Count 1 gives 0, so the root
            // is hidden once the new view sits at index 1.
            int previousView = currentStack.Children.Count - 1;

            currentStack.Children.Add(pageView.contentView);

            OnContentAppearing(currentContentView);

            currentStack.Children[previousView].IsVisible = false;

            if(closeLoader)
                await HideLoader();

            // Remembered so ShowTab can call RemoveVideo on it later.
            if(contentView is SeanceViewDesktop)
            {
                dernierScriptSeance = (SeanceViewDesktop)contentView;
            }
            if(contentView is SeanceViewLS)
            {
                dernierScriptSeanceLS = (SeanceViewLS)contentView;
            }
        }

        /// <summary>
        /// Switches to tab 2 through the view model, then force-opens the view so it is pushed even
        /// while the loader still blocks interaction, and closes the loader afterward.
        /// </summary>
        public async void ShowProgrammeSilently(int id)
        {
            await App.mainViewModel.ChangeTab(2, true);
            OpenContent(new ProgrammeStartViewLS(id), 2, false, true, false, true);
        }

        public async void ShowSeanceSilently(int id)
        {
            await App.mainViewModel.ChangeTab(3, true);
            OpenContent(App.desktop ? new SeanceViewDesktop(id) : new SeanceViewLS(id), 3, false, true, false, true);
        }

        public async void ShowRecetteSilently(int id)
        {
            await App.mainViewModel.ChangeTab(4, true);
            OpenContent(new RecetteViewLS(id), 4, false, true, false, true);
        }

        /// <summary>
        /// Shows the overlay, optionally with a running spinner, then waits 100 ms before returning
        /// to the caller.
        /// </summary>
        public async Task ShowLoader(bool spinner = false)
        {
            LoadingIndicator.IsVisible = true;
            SpinningIndicator.IsRunning = spinner;

            await Task.Delay(100);
        }

        /// <summary>
        /// If access is not authorised, the overlay stays visible and canInteract stays false.
        /// </summary>
        public async Task HideLoader()
        {
            if (!App.accesAutorise)
                return;

            await Task.Delay(100);

            LoadingIndicator.IsVisible = false;
            canInteract = true;
        }

        public void DisplayLogoBar(bool status)
        {
            LogoBar.IsVisible = status;
        }

        public void DisplayTabs(bool status)
        {
            Tabs.IsVisible = status;
        }

        /// <summary>
        /// Categories 1 to 4 map to Tab1 to Tab4; any other value falls back to Tab1, but
        /// currentTab still records the raw value, e.g. 7.
        /// </summary>
        private StackLayout _GetLayout(int category)
        {
            currentTab = category;

            switch (category)
            {
                case 1:
                    return Tab1;
                case 2:
                    return Tab2;
                case 3:
                    return Tab3;
                case 4:
                    return Tab4;
                default:
                    return Tab1;
            }
        }

        public async void OnBackPage()
        {
            // canRefresh is false during the pop, so scroll events fired while children change
            // don't trigger list loading.
            canRefresh = false;

            int previousView = currentStack.Children.Count - 1;

            if (previousView < 1)
            {
                canRefresh = true;
                return;
            }

            // Example: Count 3 gives previousView 2, so the view at index 2 is removed, index 1 is
            // shown again, and previousContentView[1] becomes current.
            currentStack.Children[previousView].IsVisible = false;
            currentStack.Children.RemoveAt(previousView);
            currentStack.Children[previousView - 1].IsVisible = true;

            currentContentView = previousContentView[previousView - 1];
            previousContentView.RemoveAt(previousView - 1);
            OnContentAppearing(currentContentView);

            canRefresh = true;
        }

        protected override bool OnBackButtonPressed()
        {
            OnBackPage();
            // Returning true consumes the hardware back button, so the page is never left; at a
            // tab's root the press does nothing.
            return true;
        }

        private void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
        {
            // Infinite scroll: fires within 20 units of the bottom. Example: ContentSize 2000 and
            // Height 800 trigger at ScrollY of 1180 or more.
            if (MainScrollView.ContentSize.Height - MainScrollView.Height - 20 <= e.ScrollY && canRefresh)
            {
                if (currentContentView is SeancesListeViewLS)
                {
                    App.seancesListeViewModel.LoadContent();
                }

                if (currentContentView is RecettesListeViewLS)
                {
                    App.recettesListeViewModel.LoadContent();
                }
            }
        }

        private async void OnContentAppearing(ContentView contentView)
        {
            // Jumps to the top without animation; async void, so callers don't wait for it.
            await MainScrollView.ScrollToAsync(0, 0, false);
        }

        private void OnContentDisappearing(ContentView contentView)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Screen dimensions are recorded only on desktop.
            if (Device.Idiom != TargetIdiom.Desktop)
                return;

            App.screenHeight = Height;
            App.screenWidth = Width;

            
        }
    }
}
