using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecetteViewLS : ContentView

    {
        public RecetteViewLS(int id)
        {
            InitializeComponent();
            BindingContext = new RecetteViewModel(id);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Each column gets half the main scroll view's width less margins, e.g. 1000 gives
            // (1000 - 40) / 2 - 30 = 450.
            double CardWidth = (App.mainPageLS.mainScrollView.Width - 40) / 2 - 30;

            StackGauche.WidthRequest = CardWidth;
            StackDroit.WidthRequest = CardWidth;
            ImageRecette.IsVisible = true;
            // The picture takes the frame's current size so it fills it.
            ImageRecette.WidthRequest = ImageFrame.Width;
            ImageRecette.HeightRequest = ImageFrame.Height;

        }
    }
}
