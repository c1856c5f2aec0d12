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
        /// Compiled bindings expect a ProgrammeViewModel BindingContext, created here for the id.
        /// </summary>
        public ProgrammeViewLS(int id, bool updateStart = false)
        {
            InitializeComponent();
            // Each instance binds to its own new ProgrammeViewModel, so no state is shared between
            // views.
            BindingContext = new ViewModels.ProgrammeViewModel(id, updateStart);
        }
    }
}
