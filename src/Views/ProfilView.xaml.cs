using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilView : ContentView
	{
		public ProfilView()
		{
			InitializeComponent();
			// Setting this explicitly stops the view inheriting its parent's BindingContext.
			BindingContext = new ViewModels.ProfilViewModel();
		}
	}
}
