/*
 * Drives the four-tab main screen: it builds one PageView per tab, using the landscape variants
 * when App.landscapeMode is set, and switches between them through the tab commands. Tab state is
 * shared statically through tabNavigation, rootContent and currentTab. The instance registers
 * itself as App.mainViewModel so other view models can call ChangeTab. The constructor must run
 * after App.user is loaded and after the matching main page exists, because it reads the user's
 * status and may hide that page's loader.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using ZENRAREN.Models;
using ZENRAREN.Views;

namespace ZENRAREN.ViewModels
{
	public class MainViewModel : BindableObject
	{
		// Tabs
		public bool Tab1IsVisible { get; set; } = true;
		public bool Tab2IsVisible { get; set; }
		public bool Tab3IsVisible { get; set; }
		public bool Tab4IsVisible { get; set; }
		public static PageView[] tabNavigation = new PageView[4];
		public static int currentTab = 1;
		public ICommand TapProfilTab { get; }
		public ICommand TapProgrammesTab { get; }
		public ICommand TapSeancesTab { get; }
		public ICommand TapRecettesTab { get; }
		public static ContentView[] rootContent;


		public MainViewModel()
		{
			App.mainViewModel = this;

			// Any status other than "essai" grants access at once and dismisses the loader; an
			// "essai" user leaves App.accesAutorise untouched here.
			if (App.user.Statut != "essai") {
				App.accesAutorise = true;
				_HideLoader();
			}


			if (App.landscapeMode) {
				tabNavigation = new PageView[] {
					new PageView(new ProfilViewLS(), 1),
					new PageView(new ProgrammesViewLS(), 2),
					new PageView(new SeancesViewLS(), 3),
					new PageView(new RecettesViewLS(), 4)
				};
			} else {
				tabNavigation = new PageView[] {
					new PageView(new ProfilView(), 1),
					new PageView(new ProgrammesView(), 2),
					new PageView(new SeancesView(), 3),
					new PageView(new RecettesView(), 4)
				};
			}

			// Kept in the same order as tabNavigation, so rootContent[i] is the view of tab i+1.
			rootContent = new ContentView[] { tabNavigation[0].contentView, tabNavigation[1].contentView, tabNavigation[2].contentView, tabNavigation[3].contentView };

			TapProfilTab = new Command(OnTapProfilTab);
			TapProgrammesTab = new Command(OnTapProgrammesTab);
			TapSeancesTab = new Command(OnTapSeancesTab);
			TapRecettesTab = new Command(OnTapRecettesTab);
		}


		public void OnTapProfilTab()
		{
			ChangeTab(1);
		}


		public void OnTapProgrammesTab()
		{
			ChangeTab(2);
		}


		public void OnTapSeancesTab()
		{
			ChangeTab(3);
		}


		public void OnTapRecettesTab()
		{
			ChangeTab(4);
		}


		/// <summary>
		/// category is 1-based and must be 1 to 4, because it indexes tabNavigation[category-1];
		/// for example ChangeTab(3) shows tabNavigation[2], the Seances view, and leaves only
		/// Tab3IsVisible true.
		/// </summary>
		public async Task ChangeTab(int category, bool hidden = false)
		{
			currentTab = category;
			if (App.landscapeMode) {
				await App.mainPageLS.ShowTab(tabNavigation[category-1], hidden);
			} else {
				await App.mainPage.ShowTab(tabNavigation[category-1], hidden);
			}
			Tab1IsVisible = false;
			Tab2IsVisible = false;
			Tab3IsVisible = false;
			Tab4IsVisible = false;
			switch (category) {
				case 1:
					Tab1IsVisible = true;
					break;
				case 2:
					Tab2IsVisible = true;
					break;
				case 3:
					Tab3IsVisible = true;
					break;
				case 4:
					Tab4IsVisible = true;
					break;
			}
			// The flags are plain auto-properties, so all four notifications are raised here for
			// the bindings to see the switch.
			OnPropertyChanged("Tab1IsVisible");
			OnPropertyChanged("Tab2IsVisible");
			OnPropertyChanged("Tab3IsVisible");
			OnPropertyChanged("Tab4IsVisible");
		}

		private enum StatutAbo { Expire, Valide, Grace, AutoRenew };
		private const int MAX_JOURS_DEMO = 15;
		private StatutAbo statutAbo { get; set; }
		private int joursAboRestants;

		private void _HideLoader() {
			if (App.landscapeMode) {
				App.mainPageLS.HideLoader();
			} else {
				App.mainPage.HideLoader();
			}
		}
	}
}
