/*
 * Code-behind that loads the view's compiled XAML, then binds it to a new MiniProfilViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MiniProfil : ContentView
	{
		public MiniProfil()
		{
			InitializeComponent();
            // Setting this replaces any binding context inherited from the parent page with a
            // fresh view model.
            BindingContext = new MiniProfilViewModel();
		}
	}
}
