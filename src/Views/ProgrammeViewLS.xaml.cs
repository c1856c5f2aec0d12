using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeViewLS : ContentView
    {
        /// <summary>
        /// Compiled bindings expect the host to supply a ProgrammeViewModel BindingContext.
        /// </summary>
        public ProgrammeViewLS()
        {
            InitializeComponent();
        }
    }
}
