/*
 * Builds the data for one recipe page. The constructor loads the recipe by id from App.data and
 * turns its fields into formatted strings and item lists for binding. It reads the favourite state
 * from the stored "FavorisRecettes" list. The constructor wires the commands last.
 * OnAjouteRetireFavori asks for confirmation, updates and saves the list, then flips the state and
 * refreshes the star opacity through SetStatutFavori. Only OpaciteFavori raises PropertyChanged,
 * so the other properties must be filled in the constructor, before binding reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using ZENRAREN.Models;

namespace ZENRAREN.ViewModels
{
  internal class RecetteViewModel : BindableObject
  {
    private int _id { get; set; }
    private Recette recette { get; set; }

    public ImageSource Image { get; set; }
    public string Titre { get; set; }

    private double opaciteFavori { get; set; }
    /// <summary>
    /// Binding value for the favourite icon: 1 when the recipe is a favourite, 0.5 otherwise. Its
    /// setter notifies the view, so toggling the favourite redraws the icon.
    /// </summary>
    public double OpaciteFavori 
    { 
      get { return opaciteFavori; }
      set
      {
        opaciteFavori = value;
        OnPropertyChanged("OpaciteFavori");
      } 
    }

    /// <summary>
    /// Mirrors whether recetteIdStr is in listeFavoris. It is flipped only after the list has been
    /// changed and saved.
    /// </summary>
    private bool favori { get; set; }
    private string recetteIdStr { get; set; }
    private List<string> listeFavoris { get; set; }

    public List<Tag> TagItems { get; set; }
    public bool TagsVisible { get; set; }

    public string CategorieRecette { get; set; }
    public string Personnes { get; set; }
    public string Preparation { get; set; }
    public string Cuisson { get; set; }

    public List<ThematiquesItem> Thematiques { get; set; }
    public bool ThemesVisible { get; set; }

    public Thickness MacrosMargin { get; set; }
    public string Lipides { get; set; }
    public string Glucides { get; set; }
    public string Proteines { get; set; }
    public string Calories { get; set; }

    public List<IngredientListItem> Ingredients { get; set; }
    /// <summary>
    /// Fixed heading text, with inline b and i tags around it.
    /// </summary>
    public string TitreIngredients { get { return "<b><i>Ingrédients requis :</i></b>"; } }

    public List<EtapeItem> Etapes { get; set; }

    public string Astuce { get; set; }
    public bool AstuceVisible { get; set; }

    public ICommand AjouteRetireFavori { get; set; }

    public ICommand BackPage { get; set; }
    public ICommand ShowDisclaimer { get; set; }
    public ICommand ErrorReport { get; set; }

    public RecetteViewModel(int id)
    {
      _id = id;
      recette = App.data.Recette(id);

      Titre = recette.Nom;
      Image = recette.ImagePath;

      recetteIdStr = id.ToString();
      // Favourite ids are kept as one comma-separated string under "FavorisRecettes". Membership is
      // tested on the id as text, e.g. "12".
      string favString = Utils.GetData("FavorisRecettes");
      // Split keeps empty entries; for example, "3,,7" gives "3", "", "7". Those entries never
      // match an id string, so they do not affect Contains.
      listeFavoris = favString.Split(',').ToList();
      favori = listeFavoris.Contains(recetteIdStr);
      SetStatutFavori();

      TagItems = new List<Tag>();
      foreach(int t in recette.Tags)
      {
        // A tag id of 0 is skipped, so TagsVisible is false when every slot holds 0.
        if (t != 0) TagItems.Add(App.data.Tag(t));
      }
      TagsVisible = TagItems.Count > 0;

      int n = recette.Categorie.Length;
      string[] nomsCategories = new string[n];
      for(int i = 0; i < n; i++)
      {
        // An id of 0 becomes an empty name, but it still takes a slot in the join. For example,
        // ids {3, 0} give the name of category 3 followed by " / ".
        nomsCategories[i] =  recette.Categorie[i] != 0 ? App.data.CategorieRecette(recette.Categorie[i]).Nom : "";
      }
      CategorieRecette = string.Join(" / ", nomsCategories);

      Personnes = recette.Personnes + " pers.";
      Preparation = $"{recette.Preparation} mn";
      Cuisson = $"{recette.Cuisson} mn";

      Thematiques = new List<ThematiquesItem>();
      ThemeRecette thematique = new ThemeRecette();
      // Icones is positional: Icones[i] true adds ThemeRecette.nomTheme[i]. For example, Icones[3]
      // adds "Vegan". Icones must therefore have no more entries than the eight names.
      for(int i = 0; i < recette.Icones.Length; i++)
      {
        if(recette.Icones[i] == true)
        {
          ThematiquesItem t = new ThematiquesItem();
          t.Nom = thematique.nomTheme[i];
          Thematiques.Add(t);
        }
      }
      ThemesVisible = Thematiques.Count >= 1;
      // The top margin of the macros block depends on orientation and on whether the theme row is
      // shown. In portrait, the -5 pulls it up under the themes; in landscape, 5 is added when the
      // row is absent.
      if(App.landscapeMode)
      {
        if (ThemesVisible) MacrosMargin = new Thickness(0,0,0,10);
        else MacrosMargin = new Thickness(0,5,0,10);
      }
      else
      {
        if (ThemesVisible) MacrosMargin = new Thickness(0,-5,0,10);
        else MacrosMargin = new Thickness(0,0,0,10);
      }

      // The three macros are rounded to two decimals (12.3456 gives "12.35 g"); Calories is shown
      // as stored.
      Lipides = $"{Math.Round(recette.Lipides, 2)} g";
      Glucides = $"{Math.Round(recette.Glucides, 2)} g";
      Proteines = $"{Math.Round(recette.Proteines, 2)} g";
      Calories = $"{recette.Calories} kcal";

      Ingredients = new List<IngredientListItem>();
      // Ingredients and PoidsInfo are parallel arrays: entry i of PoidsInfo is the quantity for
      // ingredient i. PoidsInfo needs at least as many entries as Ingredients.
      for(int i = 0; i < recette.Ingredients.Length; i++)
      {
        IngredientListItem ingredient = new IngredientListItem();
        ingredient.Nom = App.data.Ingredient(recette.Ingredients[i]).Nom;
        ingredient.Quantite = recette.PoidsInfo[i];
        Ingredients.Add(ingredient);
      }

      Etapes = new List<EtapeItem>();
      // The five step slots are checked in order and blank ones are skipped. Titles keep the slot
      // number, so if Etape2 is blank and Etape3 is set, the list shows "Etape 1" then "Etape 3".
      if(recette.Etape1 != "")
      {
        Etapes.Add(new EtapeItem() { Titre = "Etape 1", Texte = recette.Etape1 });
      }
      if(recette.Etape2 != "")
      {
        Etapes.Add(new EtapeItem() { Titre = "Etape 2", Texte = recette.Etape2 });
      }
      if(recette.Etape3 != "")
      {
        Etapes.Add(new EtapeItem() { Titre = "Etape 3", Texte = recette.Etape3 });
      }
      if(recette.Etape4 != "")
      {
        Etapes.Add(new EtapeItem() { Titre = "Etape 4", Texte = recette.Etape4 });
      }
      if(recette.Etape5 != "")
      {
        Etapes.Add(new EtapeItem() { Titre = "Etape 5", Texte = recette.Etape5 });
      }
      if(recette.Note != "")
      {
        // When Note is empty, AstuceVisible keeps its default false and Astuce stays unset.
        AstuceVisible = true;
        Astuce = recette.Note;
      }

      AjouteRetireFavori = new Command(OnAjouteRetireFavori);
      BackPage = new Command(OnBackPage);
      ShowDisclaimer = new Command(OnDisclaimer);
      ErrorReport = new Command(OnErrorReport);
    }

    private void SetStatutFavori()
    {
      OpaciteFavori = (favori) ? 1 : 0.5;
    }

    /// <summary>
    /// Declining either prompt returns before anything is saved, so list, storage and state stay
    /// unchanged. On confirm, the id is added or removed, and the recipe list view model is told to
    /// update its icon if it exists. The whole list is then saved, and favori is flipped last.
    /// </summary>
    private async void OnAjouteRetireFavori()
    {
      if(!favori)
      {
        bool response = await Application.Current.MainPage.DisplayAlert("Favoris", "Ajouter cette recette aux favoris ?", "Oui", "Non");

				if(response)
				{
					// This branch runs only when favori is false, which means Contains found no
					// match, so the id is not added twice.
					listeFavoris.Add(recetteIdStr);
          if(App.recettesListeViewModel != null)
          {
            App.recettesListeViewModel.AddIconeFavori(_id);
          }
				}
				else return;
      }
      else
      {
        bool response = await Application.Current.MainPage.DisplayAlert("Favoris", "Retirer cette recette des favoris ?", "Oui", "Non");

				if(response)
				{
					listeFavoris.Remove(recetteIdStr);
          if(App.recettesListeViewModel != null)
          {
            App.recettesListeViewModel.RemoveIconeFavori(_id);
          }
				}
				else return;
      }

      // The list is joined back into the stored format; for example, ["3", "12"] becomes "3,12".
      string stringList = string.Join(",", listeFavoris);
      Utils.SetData("FavorisRecettes", stringList);

      favori = !favori;
      SetStatutFavori();
    }

    private void OnBackPage()
    {
      // Back navigation is delegated to the main page for the current orientation.
      if(App.landscapeMode) App.mainPageLS.OnBackPage();
      else App.mainPage.OnBackPage();
    }

    private void OnDisclaimer()
    {
      // Only writes a debug message; nothing is shown to the user.
      Utils.Debug("Afficher le texte d'avertissement");
    }

    private void OnErrorReport()
    {
      // The report is tagged "recette" and carries the recipe id and title.
      Utils.SendErrorReport("recette", _id.ToString(), Titre);
    }
  }

  public class ThematiquesItem
  {
    public string Nom { get; set; }
  }

  public class IngredientListItem
  {
      public string Nom { get; set; }
      public string Quantite { get; set; }
      /// <summary>
      /// Constant markup placed between an ingredient's name and its quantity.
      /// </summary>
      public string Separateur { get { return " <i>|</i> "; } }
  }

  public class EtapeItem
  {
    public string Titre { get; set; }
    public string Texte { get; set; }
  }

}
