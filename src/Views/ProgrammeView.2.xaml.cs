using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeView : ContentView
    {
        public ProgrammeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings set no source, so each path resolves against the inherited BindingContext;
        /// nameof keeps the paths matched to ProgrammeViewModel members.
        /// </summary>
        private void InitializeComponent()
        {
            var backButton = new Button { Text = "<" };
            backButton.SetBinding(Button.CommandProperty, nameof(ProgrammeViewModel.BackPage));

            var image = new Image();
            image.SetBinding(Image.SourceProperty, nameof(ProgrammeViewModel.Image));

            var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            titleLabel.SetBinding(Label.TextProperty, nameof(ProgrammeViewModel.Titre));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { backButton, image, titleLabel }
            };

            var startLabel = new Label();
            startLabel.SetBinding(Label.TextProperty, nameof(ProgrammeViewModel.TexteDebut));

            var endLabel = new Label();
            endLabel.SetBinding(Label.TextProperty, nameof(ProgrammeViewModel.TexteFin));

            var previousDayButton = new Button { Text = "<" };
            previousDayButton.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.DecJour));
            previousDayButton.SetBinding(Button.CommandProperty, nameof(ProgrammeViewModel.JourPrec));

            var dayLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            dayLabel.SetBinding(Label.TextProperty, nameof(ProgrammeViewModel.TexteJour));

            var dateLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            dateLabel.SetBinding(Label.TextProperty, nameof(ProgrammeViewModel.DateFr));

            var nextDayButton = new Button { Text = ">" };
            nextDayButton.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.IncJour));
            nextDayButton.SetBinding(Button.CommandProperty, nameof(ProgrammeViewModel.JourSuiv));

            var dayNavigation = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    previousDayButton,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children = { dayLabel, dateLabel }
                    },
                    nextDayButton
                }
            };

            var noteLabel = CreateLabel(nameof(ProgrammeViewModel.Note), nameof(ProgrammeViewModel.NoteVisible));

            var seance = CreateEntry(
                nameof(ProgrammeViewModel.SeanceVisible),
                nameof(ProgrammeViewModel.OuvreSeance),
                nameof(ProgrammeViewModel.NomSeance));

            var breakfast = new StackLayout
            {
                Children =
                {
                    CreateEntry(nameof(ProgrammeViewModel.PD1FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD1)),
                    CreateEntry(nameof(ProgrammeViewModel.PD2FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD2)),
                    CreateEntry(nameof(ProgrammeViewModel.PD3FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD3)),
                    CreateLabel(nameof(ProgrammeViewModel.NomPD1), nameof(ProgrammeViewModel.PD1LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomPD2), nameof(ProgrammeViewModel.PD2LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomPD3), nameof(ProgrammeViewModel.PD3LightVisible))
                }
            };
            breakfast.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.PetitdejVisible));

            var lunch = new StackLayout
            {
                Children =
                {
                    CreateEntry(nameof(ProgrammeViewModel.Dej1FullVisible), nameof(ProgrammeViewModel.OuvreDej), null)
                }
            };
            lunch.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.DejeunerVisible));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        header,
                        startLabel,
                        endLabel,
                        dayNavigation,
                        noteLabel,
                        seance,
                        breakfast,
                        lunch
                    }
                }
            };
        }

        private static Label CreateLabel(string textPath, string visiblePath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            label.SetBinding(IsVisibleProperty, visiblePath);
            return label;
        }

        private static Frame CreateEntry(string visiblePath, string commandPath, string textPath)
        {
            var frame = new Frame();
            frame.SetBinding(IsVisibleProperty, visiblePath);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tap);

            // A null path leaves the frame without content, as the lunch entry is built.
            if (textPath != null)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, textPath);
                frame.Content = label;
            }

            return frame;
        }
    }
}
