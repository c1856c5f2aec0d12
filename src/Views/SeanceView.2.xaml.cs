using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class SeanceView : ContentView
	{
	}
}
