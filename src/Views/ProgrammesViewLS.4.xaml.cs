using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using ZENRAREN.Models;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammesViewLS : ContentView
    {
        public ProgrammesViewLS()
        {
            InitializeComponent();
        }

        private static DataTemplate CreateProgrammeTemplate()
        {
            // Runs once per item, so each entry gets its own views.
            return new DataTemplate(() =>
            {
                var image = new Image();
                image.SetBinding(Image.SourceProperty, nameof(Programme.ImagePath));

                var nom = new Label();
                nom.SetBinding(Label.TextProperty, nameof(Programme.Nom));

                var duree = new Label();
                duree.SetBinding(Label.TextProperty, nameof(Programme.Duree));

                var tap = new TapGestureRecognizer();
                // Both bindings resolve against the same item, so a tap runs that programme's
                // command with its own Id.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(Programme.OpenProgramStart));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Programme.Id));

                var layout = new StackLayout
                {
                    Children = { image, nom, duree }
                };
                // Added to the layout, so tapping the picture, name or duration all trigger it.
                layout.GestureRecognizers.Add(tap);
                return layout;
            });
        }
    }
}
