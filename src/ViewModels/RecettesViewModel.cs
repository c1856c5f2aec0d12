/*
 * Drives the recipe catalogue screen. RecettesViewModel registers itself as App.recettesViewModel
 * and fills CategorieRecetteItems with either meal categories or themes. Two commands switch
 * between these groupings, and menuActif keeps the active grouping from being rebuilt. Tapping a
 * CategorieRecetteItem routes back through App.recettesViewModel.AfficheListeRecettes, which opens
 * the recipe list. A RecetteListeItem opens a single recipe page for its Id. The border properties
 * mark which sort tab is active: 2 for active, 0 otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;


using Xamarin.Forms;
using Xamarin.Essentials;

using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
  /// <summary>
  /// Row of a recipe list. Its command shows the loader on the current orientation's main page,
  /// then opens that orientation's recipe view for Id.
  /// </summary>
  public class RecetteListeItem
  {
    public int Id { get; set; }
    public string Nom { get;set; }
    public string Duree { get;set; }
    public string Calories { get;set; }
    public string Personnes { get;set; }
    public bool Favori { get; set; }
    public ICommand AfficheRecette { get; set; }

    public RecetteListeItem()
    {
      AfficheRecette = new Command(OnAfficheRecette);

    }

    private async void OnAfficheRecette()
    {
      if (App.landscapeMode)
      {
        await App.mainPageLS.ShowLoader(false);
        App.mainPageLS.OpenContent(new RecetteViewLS(this.Id),4, false, true, true, false);
      }
      else
      {
        await App.mainPage.ShowLoader(false);
        App.mainPage.OpenContent(new RecetteView(this.Id),4, false, true, true, false);
      }
    }
  }

  public class RecettesViewModel : BindableObject
  {
    #region interface

    public RecettesViewLS recettesViewLS { get; set; }

    #endregion

    public string Accroche { get;set; }
    public ImageSource ImageIllustration { get; set; }
    /// <summary>
    /// These defaults match the initial meal sort, which the constructor loads.
    /// </summary>
    public int NbColonnes { get; set; } = 2;
    public double HauteurRecetteItem { get; set; } = 80;
    public int TriRecettesBorder { get; set; } = 2;
    public int TriThematiqueBorder { get; set; } = 0;

    /// <summary>
    /// -1 means no grouping is loaded yet, so the constructor's first LoadContentRepas is not
    /// skipped. After that, 0 means meal categories and 1 means themes.
    /// </summary>
    private int menuActif { get; set; } = -1;

    public ObservableCollection<CategorieRecetteItem> CategorieRecetteItems { get; set; }

    public ICommand TriParRepas { get; set; }
    public ICommand TriThematique { get; set; }

    public RecettesViewModel()
    {
      // Registration comes first because every CategorieRecetteItem command calls back through
      // App.recettesViewModel.
      App.recettesViewModel = this;
      Accroche = "\"Des recettes gourmandes en parfait accord\n avec mes objectifs minceur\"";
      ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations.Recettes.jpg");

      TriParRepas = new Command(LoadContentRepas);
      TriThematique = new Command(LoadContentThematique);

      // At construction the main pages may still be null, so the loader calls below are
      // null-checked.
      LoadContentRepas();
    }

    private async void LoadContentRepas()
    {
      // Choosing the grouping that is already shown does nothing, so no loader flashes.
      if (menuActif == 0 ) return;

      menuActif = 0;

      if (App.landscapeMode)
      {
        if (App.mainPageLS != null) await App.mainPageLS.ShowLoader(false);
      }
      else
      {
        if (App.mainPage != null) await App.mainPage.ShowLoader(false);
      }

      // OnTriParRepas runs synchronously and returns a completed task, so the loader is hidden
      // right after the rebuild.
      await OnTriParRepas();

      if(App.landscapeMode)
      {
        if (App.mainPageLS != null) await App.mainPageLS.HideLoader();
      }
      else
      {
        if (App.mainPage != null) await App.mainPage.HideLoader();
      }
    }

    private async void LoadContentThematique()
    {
      if (menuActif == 1 ) return;

      menuActif = 1;

      if (App.landscapeMode)
      {
        if (App.mainPageLS != null) await App.mainPageLS.ShowLoader(false);
      }
      else
      {
        if (App.mainPage != null) await App.mainPage.ShowLoader(false);
      }

      await OnTriThematique();

      if(App.landscapeMode)
      {
        if (App.mainPageLS != null) await App.mainPageLS.HideLoader();
      }
      else
      {
        if (App.mainPage != null) await App.mainPage.HideLoader();
      }
    }

    private Task<bool> OnTriParRepas()
    {
      CategorieRecetteItems = new ObservableCollection<CategorieRecetteItem>();

      for(int i = 0; i < App.data.categorieRecette.Length; i++)
      {
        // Indices 5 and 6 of categorieRecette are left out. The count uses i+1, so the entry at
        // index 0 is counted as category 1.
        if (i != 5 && i != 6)
        {
          CategorieRecetteItems.Add(new CategorieRecetteItem() { Nom = App.data.categorieRecette[i].Nom, Id = App.data.categorieRecette[i].Id, Recettes = App.data.NbRecettesCategorie(i+1).ToString() + " recettes" });
        }
      }
      // The collection is replaced rather than cleared, so the view is told to re-read the
      // property.
      OnPropertyChanged("CategorieRecetteItems");
      TriRecettesBorder = 2;
      TriThematiqueBorder = 0;
      OnPropertyChanged("TriRecettesBorder");
      OnPropertyChanged("TriThematiqueBorder");

      return Task.FromResult(true);
    }

    private Task<bool> OnTriThematique()
    {
      CategorieRecetteItems = new ObservableCollection<CategorieRecetteItem>();

      ThemeRecette themeRecette = new ThemeRecette();

      for(int i = 0; i < themeRecette.nomTheme.Length; i++)
      {
        // Theme ids are the array index 0 to 7 and are passed to NbRecettesTheme as is. Thematique
        // is true so the list view filters by theme rather than by category.
        CategorieRecetteItems.Add(new CategorieRecetteItem() { Nom = themeRecette.nomTheme[i], Id = i, Recettes = App.data.NbRecettesTheme(i).ToString() + " recettes", Thematique = true });
      }
      OnPropertyChanged("CategorieRecetteItems");
      TriRecettesBorder = 0;
      TriThematiqueBorder = 2;
      OnPropertyChanged("TriRecettesBorder");
      OnPropertyChanged("TriThematiqueBorder");

      return Task.FromResult(true);
    }

    /// <summary>
    /// Unlike the load methods, this does not null-check the main pages; it expects the page for
    /// the current orientation to exist.
    /// </summary>
    public async void AfficheListeRecettes(int catId, bool thematique)
    {
      if (App.landscapeMode)
      {
        await App.mainPageLS.ShowLoader(false);
        App.mainPageLS.OpenContent(new RecettesListeViewLS(catId, thematique), 4, false, true, true, false);
      }
      else
      {
        await App.mainPage.ShowLoader(false);
        App.mainPage.OpenContent(new RecettesListeView(catId, thematique), 4, false, true, true, false);
      }
    }

  }

  public class CategorieRecetteItem
  {
    public string Nom { get; set; }
    public int Id { get; set; }
    public string Recettes { get; set; }
    public bool Thematique { get; set; }

    public ICommand AfficheListeRecettes { get; set; }

    public CategorieRecetteItem()
    {
      AfficheListeRecettes = new Command(OnAfficheListeRecettes);
    }

    public void OnAfficheListeRecettes()
    {
      App.recettesViewModel.AfficheListeRecettes(Id, Thematique);
    }
  }

  /// <summary>
  /// Fixed theme names. Their order must match the positions of a recipe's Icones flags. Nom reads
  /// nomTheme[Id], and its setter discards the value.
  /// </summary>
  public class ThemeRecette
  {
    public int Id { get; set; }
    public string Nom {get{ return nomTheme[Id];} set{}}
    public string[] nomTheme = new string[8] {"IG bas", "Protéines +", "10 mn.", "Vegan", "Workout", "A emporter", "Famille", "Entre amis"};
  }

}
