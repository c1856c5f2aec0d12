using System.ComponentModel.DataAnnotations;
using ZENRAREN.FancyFrame.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfosUserPage : ContentPage
    {
        public InfosUserPage()
        {
            // Bindings compile against InfosUserViewModel; this constructor assigns no
            // BindingContext.
            InitializeComponent();
        }
    }
}
