using Xamarin.Forms;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    public partial class InfosUserPageLS : ContentPage
    {
        public InfosUserPageLS()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
