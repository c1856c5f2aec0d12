using ZENRAREN.ViewModels;
using ZENRAREN.FancyFrame.Control;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilViewLS : ContentView
    {
        public ProfilViewLS()
        {
            InitializeComponent();

			BindingContext = new ProfilViewModel();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

            if (App.desktop)
            {
				ScrollbarPlaceholder.IsVisible = true;
			}

            // Only the Desktop idiom gets a fixed height; App.desktop being true does not suffice
            // here.
            if (Xamarin.Forms.Device.Idiom != Xamarin.Forms.TargetIdiom.Desktop) return;

			// A zero or negative height counts as unknown and leaves the layout's own height.
			if (App.screenHeight > 0)
			{
				MainLayout.HeightRequest = App.screenHeight;
			}
		}
    }
}
