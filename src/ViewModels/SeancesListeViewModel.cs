/*
 * Lists the sessions of one category. The constructor registers App.seancesListeViewModel, loads
 * the favourite and seen id lists from their stored comma strings, and calls LoadContent.
 * LoadContent checks the moreContent and canRefresh flags, shows the loader, and runs
 * AddContentAsync on the thread pool. AddContentAsync appends rows from currentIndex and posts
 * each add to the main thread. Other view models call AddIconeFavori, RemoveIconeFavori and
 * UpdateIconeVu to refresh one loaded row from storage.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;


using Xamarin.Forms;
using Xamarin.Essentials;

using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
  public class SeancesListeViewModel : BindableObject
  {
    private Seance[] seances;

    /// <summary>
    /// Batch size per LoadContent call. With 9999, the first call loads every session of a category
    /// with up to 9999 entries.
    /// </summary>
    const int MAX_ITEMS_TO_LOAD = 9999;
    private int loadStep = 1;
    private int currentIndex = 0;
    private bool moreContent = true;
    private bool canRefresh = true;

    public SeancesListeView seancesListeView { get; set; }
    public SeancesListeViewLS seancesListeViewLS { get; set; }

    public ImageSource ImageIllustration { get; set; }
    public string Titre { get; set; }

    private List<string> favoris { get; set; }
    private List<string> seancesVues { get; set; }
    private string seanceIdStr { get; set; }

    public ObservableCollection<SeanceListeItem> SeanceListeItems { get; set; }
    public ICommand BackPage { get; set; }

    public SeancesListeViewModel(int id, int categ, int sousCateg)
    {
      App.seancesListeViewModel = this;

      // The illustration name is built from categ and sousCateg; for example, 2 and 3 give
      // "...Seance2_3.jpg".
      ImageIllustration = ImageSource.FromResource("ZENRAREN.Images.Illustrations.Seance" + categ.ToString() + "_" + sousCateg.ToString() + ".jpg");

      CategorieSeance categorie = App.data.CategorieSeance(id);
      Titre = categorie.Nom;

      SeanceListeItems = new ObservableCollection<SeanceListeItem>();
      seances = App.data.SeancesCategorie(id);

      string favoriString = Utils.GetData("FavorisSeances");
      favoris = new List<string>();
      favoris = favoriString.Split(',').ToList();

      string vuesString = Utils.GetData("SeancesVues");
      seancesVues = new List<string>();
      seancesVues = vuesString.Split(',').ToList();

      LoadContent();

      BackPage = new Command(OnBackPage);
    }

    public async void LoadContent()
    {
      // Skips the call when everything is loaded or a load is still running; canRefresh is set
      // back to true only at the end.
      if(!moreContent || !canRefresh) return;

      canRefresh = false;

      if(App.landscapeMode)
      {
        // The main page's flag is also cleared. AddContentAsync later sets it to moreContent, so
        // it stays false once the list is complete.
        App.mainPageLS.canRefresh = false;
        await App.mainPageLS.ShowLoader(false);
      }
      else
      {
        App.mainPage.canRefresh = false;
        await App.mainPage.ShowLoader(false);
      }

      // Runs off the UI thread, which is why each row is added through BeginInvokeOnMainThread.
      await Task.Run(async () => { 
        await this.AddContentAsync();
      });

      await Task.Delay(200);
      if(App.landscapeMode) await App.mainPageLS.HideLoader();
      else await App.mainPage.HideLoader();
      canRefresh = true;
    }

    private Task<int> AddContentAsync()
    {
      // max is an absolute end index. For example, 25 sessions at loadStep 1 give min(9999, 25) =
      // 25, so indices currentIndex to 24 are loaded.
      int max = Math.Min(MAX_ITEMS_TO_LOAD * loadStep, seances.Length);
      int numResultsLoaded = 0;

      //Def of objet to display
      string inst = "";
      string nom = "";
      string unite = (App.landscapeMode) ? "min." : "mn";

      int i = currentIndex;
      while(i < max)
      {
        // A coach id of 0 or less gives an empty name, and no shortening is done.
        string coach = (seances[i].Coach > 0) ? App.data.Coach(seances[i].Coach).Nom : "";
        inst = coach;
        
        if(!App.landscapeMode && coach != "")
        {
          // In portrait, only the second word is cut to its initial: "First Last" becomes "First
          // L.", and "A B C" becomes "A B. C". A single-word name is kept.
          string[] coachNameArray = coach.Split(' ');
          if (coachNameArray.Length > 1)
          {
            coachNameArray[1] = coachNameArray[1].Substring(0, 1) + ".";
          }
          inst= string.Join(" ", coachNameArray);
        }

        seanceIdStr = seances[i].Id.ToString();
        bool fav = favoris.Contains(seanceIdStr);
        // A favourite is never marked as seen; the favourite flag takes precedence.
        bool termine = (!fav) ? seancesVues.Contains(seanceIdStr) : false;

        nom = "";
        if(App.landscapeMode)
        {
          // Landscape shows the full coach name on one line; portrait shows the shortened name on
          // a second line.
          nom = $"Niveau {seances[i].Niveau} - Séance #{seances[i].Numero} avec {coach}";
        }
        else
        {
          nom = $"Niveau {seances[i].Niveau} - #{seances[i].Numero} \n({inst})";
        }

        SeanceListeItem item = new SeanceListeItem()
        {
          Id = seances[i].Id,
          Nom = nom,
          Duree = (seances[i].Duree / 60).ToString() + " " + unite,
          Calories = $"{seances[i].Calories} Kcal.",
          Favori = fav,
          Termine = termine,
        };
            
        // item is declared inside the loop, so each posted add captures its own row.
        Device.BeginInvokeOnMainThread (() => {
          SeanceListeItems.Add(item);
        });

        i++;
        currentIndex++;
        numResultsLoaded++;
      }
      loadStep++;
      // Once currentIndex reaches the end, moreContent turns false and later LoadContent calls
      // return at once.
      moreContent = currentIndex < seances.Length;
      if(App.landscapeMode) App.mainPageLS.canRefresh = moreContent;
      else App.mainPage.canRefresh = moreContent;
        
      return Task.FromResult(numResultsLoaded);
    }


    private void OnBackPage()
    {
      if(App.landscapeMode) App.mainPageLS.OnBackPage();
      else App.mainPage.OnBackPage();
    }
    public void AddIconeFavori(int id)
    {
      UpdateIconeFavori(id, true);
    }

    public void RemoveIconeFavori(int id)
    {
      UpdateIconeFavori(id, false);
    }

    private void UpdateIconeFavori(int id, bool value)
    {
      // Only rows already loaded are found; an unknown id is ignored.
      int index = SeanceListeItems.ToList().FindIndex(x => x.Id == id);
      if(index >= 0)
      {
        SeanceListeItem item = SeanceListeItems[index];
        item.Favori = value;
        // Removing a favourite recomputes the seen flag from stored "SeancesVues"; adding one
        // clears it.
        item.Termine = (!value) ? Utils.GetData("SeancesVues").Split(',').Contains(id.ToString()) : false;
        // Writing the row back by index makes the ObservableCollection raise a replace.
        // SeanceListeItem itself raises no change events, so this is what makes the view redraw.
        SeanceListeItems[index] = item;
      }
    }

    public void UpdateIconeVu(int id)
    {
      int index = SeanceListeItems.ToList().FindIndex(x => x.Id == id);
      if(index >= 0)
      {
        SeanceListeItem item = SeanceListeItems[index];
        // Marks the row as seen unless the id is in stored "FavorisSeances".
        item.Termine = Utils.GetData("FavorisSeances").Split(',').Contains(id.ToString()) ? false : true;
        SeanceListeItems[index] = item;
      }
    }

  }

  public class SeanceListeItem
  {
    public int Id { get; set; }
    public string Nom { get;set; }
    public string Duree { get;set; }
    public string Calories { get;set; }
    public bool Favori { get; set; }
    public bool Termine { get; set; }

    public ICommand AfficheSeance { get; set; }

    public SeanceListeItem()
    {
      AfficheSeance = new Command(OnAfficheSeance);
    }

    private async void OnAfficheSeance()
    {
      if(App.landscapeMode)
      {
        await App.mainPageLS.ShowLoader(false);
        App.mainPageLS.OpenContent(App.desktop ? new SeanceViewDesktop(this.Id) : new SeanceViewLS(this.Id),3, false, true, true, false);
      }
      else
      {
        await App.mainPage.ShowLoader(false);
        App.mainPage.OpenContent(new SeanceView(this.Id),3, false, true, true, false);
      }
    }
  }

}
