/*
 * Loads the compiled XAML layout, then binds it to a view model built from id and thematique.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class RecettesListeView : ContentView
	{
		public RecettesListeView(int id, bool thematique)
		{
			InitializeComponent();

			// Assigned after InitializeComponent, so the bindings created from the XAML resolve
			// against this view model.
			this.BindingContext = new RecettesListeViewModel(id, thematique);
		}
	}
}
