/*
 * Backs a recipe list for one category or one theme. It picks the header illustration and title,
 * loads the matching recipes from App.data, and turns each one into a RecetteListeItem with
 * duration, calories, servings and a favourite flag. LoadContent runs a guarded load: it shows the
 * main page loader, builds items on a worker thread and adds them to the bound collection on the
 * main thread. The instance registers itself in App.recettesListeViewModel and exposes
 * AddIconeFavori and RemoveIconeFavori to change an item's favourite flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Windows.Input;
using ZENRAREN.Views;
using ZENRAREN.Models;

namespace ZENRAREN.ViewModels {
    public class RecettesListeViewModel : BindableObject {
        
        public ImageSource ImageIllustration { get; set; }
        public string Titre { get; set; }
        public ObservableCollection<RecetteListeItem> RecetteListeItems { get; set; }
        public ICommand BackPage { get; set; }

        private List<string> favoris { get; set; }
        private string recetteIdStr { get; set; }

        /// <summary>
        /// Indexed by category id minus 1, so category 1 uses the first entry. illustrationTheme
        /// below is indexed by the theme id directly.
        /// </summary>
        private string[] illustrationPlat = new String[] { "Entree.jpg", "Plat.jpg", "Dessert.jpg", "Collation.jpg", "PetitDej.jpg", "", "" ,"Apero.jpg"};
        private string[] illustrationTheme = new String[] { "IGBas.jpg", "Prot.jpg", "10min.jpg", "Vegan.jpg", "Workout.jpg", "Aemporter.jpg", "Famille.jpg","Amis.jpg" };

        private Recette[] recettes;
        /// <summary>
        /// Paging state: each AddContentAsync call loads up to MAX_ITEMS_TO_LOAD * loadStep items,
        /// starting at currentIndex, and then advances loadStep.
        /// </summary>
        private const Int32 MAX_ITEMS_TO_LOAD = 9999;
        private Int32 loadStep = 1;
        private Int32 currentIndex = 0;
        /// <summary>
        /// moreContent turns false once every recipe has been added. canRefresh makes a second
        /// LoadContent return while one is still running.
        /// </summary>
        private Boolean moreContent = true;
        private Boolean canRefresh = true;

        public RecettesListeViewModel(Int32 id, Boolean thematique){

            App.recettesListeViewModel = this;

            this.RecetteListeItems = new ObservableCollection<RecetteListeItem>();

            String allFavoris = Utils.GetData("FavorisRecettes", "");
            this.favoris = new List<string>();
            // Favourites are stored as one comma-separated string of recipe ids. An empty string
            // splits to a single empty entry, which matches no id.
            this.favoris = allFavoris.Split(',').ToList();

            if (thematique) {
                LoadContentThematique(id, true);
            } else {
                LoadContentCategorie(id, true);
            }
            BackPage = new Command(OnBackPage);
        }

        private void LoadContentCategorie(Int32 catId, Boolean firstLoad = false){

            if (firstLoad){
                var recetteCategorie = App.data.CategorieRecette(catId);
                this.ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations." + illustrationPlat[catId - 1]);
                this.Titre = recetteCategorie.Nom;
            }
            
            this.recettes = App.data.RecettesCategorie(catId);

            LoadContent();
        }

        private void LoadContentThematique(Int32 themeId, Boolean firstLoad = false){
            ThemeRecette themeRecette = new ThemeRecette();

            if (firstLoad){
                this.ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations." + illustrationTheme[themeId]);
                this.Titre = themeRecette.nomTheme[themeId];
            }

            this.recettes = App.data.RecettesTheme(themeId);

            LoadContent();
        }

        public async void LoadContent(){

            if (!moreContent || !canRefresh) {
                return;
            }

            // Cleared before the first await, so a call that arrives during the load returns at
            // the guard above.
            canRefresh = false;

            if (App.landscapeMode == true) {
                App.mainPageLS.canRefresh = false;
                await App.mainPageLS.ShowLoader(false);
            } else {
                App.mainPage.canRefresh = false;
                await App.mainPage.ShowLoader(false);
            }

            // Items are built on a worker thread. AddContentAsync queues each Add onto the main
            // thread because the collection is bound to the view.
            await Task.Run(async () =>
            {
                await AddContentAsync();
            });

            await Task.Delay(200);     // simulate loading
            if (App.landscapeMode == true) {
                await App.mainPageLS.HideLoader();
            } else {
                await App.mainPage.HideLoader();
            }

            canRefresh = true;
        }

        private Task<int> AddContentAsync()
        {
            // Example: with 120 recipes, the first call gives Min(9999, 120) = 120. Indexes 0 to
            // 119 load, currentIndex ends at 120 and moreContent becomes false.
            var resultsToLoad = Math.Min(MAX_ITEMS_TO_LOAD * loadStep, recettes.Length);
            var numResultsLoaded = 0;
            String pluriel = (App.landscapeMode == true) ? "pers." : "p.";
            String min = (App.landscapeMode == true) ? "min." : "mn";

            for (var index = currentIndex; index < resultsToLoad; index++){
                recetteIdStr = recettes[index].Id.ToString();
                // currentIndex moves in step with index, so this reads the same recipe as the
                // other fields: preparation time plus cooking time.
                Int32 duree = recettes[currentIndex].Preparation + recettes[currentIndex].Cuisson;
                RecetteListeItem item = new RecetteListeItem() { 
                    Id = recettes[index].Id, 
                    Nom = recettes[index].Nom,
                    Duree = string.Format("{0} {1}", duree, min),
                    Calories = string.Format("{0} Kcal.", recettes[index].Calories),
                    Personnes = recettes[index].Personnes + " " + pluriel, 
                    Favori = favoris.Contains(recetteIdStr)
                };
                Device.BeginInvokeOnMainThread(() => RecetteListeItems.Add(item));

                currentIndex++;
                numResultsLoaded++;
            }

            loadStep++;
            // The page's own refresh flag follows moreContent, so it stays off after the last
            // item.
            moreContent = currentIndex < recettes.Length;
            if(App.landscapeMode == true) {
                App.mainPageLS.canRefresh = moreContent;
            } else {
                App.mainPage.canRefresh = moreContent;
            }

            return Task.FromResult(numResultsLoaded);
        }

        private void OnBackPage(){
            
            if (App.landscapeMode == true) {
                App.mainPageLS.OnBackPage();
            } else {
                App.mainPage.OnBackPage();
            }
        }

        public void AddIconeFavori(Int32 id) {
            UpdateIconeFavori(id, true);
        }

        public void RemoveIconeFavori(Int32 id) {
            UpdateIconeFavori(id, false);
        }

        private void UpdateIconeFavori(Int32 id, Boolean value) {
            
            int index = this.RecetteListeItems.ToList().FindIndex(x => x.Id == id);
            if (index >= 0) { 
                RecetteListeItem recetteItem = this.RecetteListeItems[index];
                recetteItem.Favori = value;
                // Writing the item back at the same index makes the ObservableCollection raise a
                // replace notification for it.
                this.RecetteListeItems[index] = recetteItem;
            }
        }
    }
}
