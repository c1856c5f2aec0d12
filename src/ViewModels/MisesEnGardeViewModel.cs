/*
 * Backs the warnings page: it exposes the terms-of-sale address for display, plus commands that
 * open two fixed external pages or go back.
 */
using ZENRAREN.Models;
using ZENRAREN.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZENRAREN.ViewModels
{
	class MisesEnGardeViewModel : BindableObject
	{

		public string CgvUrlText { get; set; }

		public ICommand OuvreLienWeb { get; set; }
		public ICommand OuvreCGV { get; set; }
		public ICommand BackPage { get; set; }
		public MisesEnGardePage misesEnGardePage { get; set; }
		public MisesEnGardePageLS misesEnGardePageLS { get; set; }
		public MisesEnGardeViewModel()
		{
			CgvUrlText = "https://www.club-sante.example/conditions-generales-de-ventes";

			OuvreLienWeb = new Command(OnOuvreLienWeb);
			OuvreCGV = new Command(OnOuvreCGV);
			BackPage = new Command(OnBackPage);
		}


		private async void OnOuvreLienWeb()
		{
			Utils.OpenURL("https://mangerbouger.fr/");
		}


		private async void OnOuvreCGV()
		{
			Utils.OpenURL("https://www.club-sante.example/conditions-generales-de-ventes");
		}


		/// <summary>
		/// Goes back through whichever page matches the orientation, so the view must set
		/// misesEnGardePage or misesEnGardePageLS before this command runs.
		/// </summary>
		private async void OnBackPage()
		{
			if (App.landscapeMode) {
				misesEnGardePageLS.BackPage();
			} else {
				misesEnGardePage.BackPage();
			}
		}
	}
}
