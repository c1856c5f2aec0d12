/*
 * Drives the sessions home screen: a tab menu of session types and a grid of the selected type's
 * categories. The constructor registers App.seancesViewModel and loads type 0. LoadContent sets
 * menuActif and categ, then starts _UpdateListe and _UpdateMenu on the thread pool. While those
 * run, it updates the tagline and illustration, then blocks until both tasks finish. It hides the
 * loader only if both succeeded. Menu and category item commands call back through
 * App.seancesViewModel to switch type or open a session list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;


using Xamarin.Forms;
using Xamarin.Essentials;

using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
  public class SeancesViewModel : BindableObject
  {
    #region Interface
    public SeancesViewLS seancesViewLS { get; set; }
    #endregion

    public ImageSource ImageIllustration { get; set; }
    public bool IllustrationRedraw { get; set; }
    public string Accroche { get;set; }
    public int NbColonnes { get; set; } = 2;
    public double HauteurSeanceItem { get; set; } = 80;

    private int categ { get; set; }
    private int menuActif { get; set; }

    public ObservableCollection<SeanceMenuItem> MenuItems { get; set; }
    public ObservableCollection<CategorieSeanceItem> CategorieSeanceItems {get;set;}

    public SeancesViewModel()
    {
      App.seancesViewModel = this;
      LoadContent();
    }

    private async void LoadContent(int cat = 0)
    {
      if(App.landscapeMode && App.mainPageLS != null) await App.mainPageLS.ShowLoader(false);
      else if(App.mainPage != null) await App.mainPage.ShowLoader(false);

      menuActif = cat;
      // categ is 1-based: cat 0 gives categ 1. It must be set before the tasks start, because
      // _UpdateListe reads this field, not its argument.
      categ = cat + 1;

      List<Task> taskList = new List<Task>();
      taskList.Add(Task.Run(async () => { 
        await this._UpdateListe(cat);
      }));
      taskList.Add(Task.Run(async () => { 
        await this._UpdateMenu(cat);
      }));

      // typeSeance is indexed with the 0-based cat.
      Accroche = "\"" + App.data.typeSeance[cat].Accroche + "\"";
      OnPropertyChanged("Accroche");

      ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations.Seances" + categ.ToString() + ".jpg");
      OnPropertyChanged("ImageIllustration");
      // Flipped on every load, so the bound value always changes and a redraw is triggered even
      // when the image source looks the same.
      IllustrationRedraw = !IllustrationRedraw;
      OnPropertyChanged("IllustrationRedraw");

      Task whenAllTask = Task.WhenAll(taskList);
      try
      {
        // Wait blocks until both tasks end. An AggregateException from either task is caught here,
        // and the outcome is judged by the status check below.
        whenAllTask.Wait();
      }
      catch (AggregateException)
      {
        // Task failed, don't care
      }

      // If either task faulted, the status is not RanToCompletion and the loader stays on screen.
      if (whenAllTask.Status == TaskStatus.RanToCompletion)
      {
        // everything is done, now hide the loader
        if(App.landscapeMode && App.mainPageLS != null) await App.mainPageLS.HideLoader();
        if(App.mainPage != null) await App.mainPage.HideLoader();
      }

    }

    private Task<bool> _UpdateMenu(int cat)
    {
      MenuItems = new ObservableCollection<SeanceMenuItem>();

      for (int i = 0; i < App.data.typeSeance.Length; i++)
        {
          SeanceMenuItem menuItem = new SeanceMenuItem();
          menuItem.Nom = App.data.typeSeance[i].Nom;
          menuItem.Categorie = i;
          // Border 2 marks the tab of the selected type; all others get 0.
          menuItem.Border = (i == cat) ? 2 : 0;
          MenuItems.Add(menuItem);
        }
        OnPropertyChanged("MenuItems");

        return Task.FromResult(true);
    }

    public async Task<bool> _UpdateListe(int cat)
    {
      // Looked up with the 1-based categ field, not the 0-based cat parameter.
      CategorieSeance[] Categories = App.data.CategoriesSeanceType(categ);

      CategorieSeanceItems = new ObservableCollection<CategorieSeanceItem>();

      // SousCateg is the 1-based position in the returned order; for example, the third category
      // gets 3. It later selects the illustration in SeancesListeViewModel.
      int i = 1;
      foreach(CategorieSeance c in Categories)
      {
        // Seances starts with a line break, so the count is shown under the name.
        CategorieSeanceItems.Add(new CategorieSeanceItem() { Nom = c.Nom, Id = c.Id, Categ = categ, SousCateg = i, Seances = "\n" + App.data.NbSeancesCategorie(c.Id).ToString() + " séances" });
        i++;
      }

      OnPropertyChanged("CategorieSeanceItems");

      return true;
    }

    public void ChangeCategorie(int cat)
    {
      // Tapping the active tab is ignored, so no reload happens.
      if(cat == menuActif) return;

      LoadContent(cat);
    }

    /// <summary>
    /// Shows the loader on the current orientation's main page, then opens the matching session
    /// list for the chosen category.
    /// </summary>
    public async void AfficheListeSeances(int id, int categ, int sousCateg)
    {
      if(App.landscapeMode)
      {
        await App.mainPageLS.ShowLoader(false);
        App.mainPageLS.OpenContent(new SeancesListeViewLS(id, categ, sousCateg),3, false, false, true, false);
      }
      else
      {
        await App.mainPage.ShowLoader(false);
        App.mainPage.OpenContent(new SeancesListeView(id, categ, sousCateg),3, false, false, true, false);
      }
    }
  }

  /// <summary>
  /// Tab of one session type. Categorie is the 0-based index into typeSeance, and Border holds the
  /// active marker set by _UpdateMenu.
  /// </summary>
  public class SeanceMenuItem
  {
    public string Nom { get; set; }
    public int Categorie { get; set; }
    public int Border { get; set; }

    public ICommand ChangeCategorie { get; set; }

    public SeanceMenuItem()
    {
      ChangeCategorie = new Command(OnChangeCategorie);
    }

    public void OnChangeCategorie()
    {
      App.seancesViewModel.ChangeCategorie(Categorie);
    }
  }

  /// <summary>
  /// Grid cell of one category. Its command passes Id, Categ and SousCateg to AfficheListeSeances,
  /// and those values become the SeancesListeViewModel constructor arguments.
  /// </summary>
  public class CategorieSeanceItem
  {
    public string Nom { get; set; }
    public int Id { get; set; }
    public int Categ { get; set; }
    public int SousCateg { get; set; }
    public string Seances { get; set; }

    public ICommand AfficheListeSeances { get; set; }

    public CategorieSeanceItem()
    {
      AfficheListeSeances = new Command(OnAfficheListeSeances);
    }

    public void OnAfficheListeSeances()
    {
      App.seancesViewModel.AfficheListeSeances(Id, Categ, SousCateg);
    }
  }

}
