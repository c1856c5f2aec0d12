/*
 * Builds, in code, a scrolling programme screen whose controls bind by property name to a
 * ProgrammeViewModel. The screen holds a header, start and end texts, day navigation, a note, a
 * session entry and four meal groups of three slots. Each slot has a tappable frame and a plain
 * label, each shown by its own visibility property. The parameterless constructor sets no
 * BindingContext, so its bindings stay empty.
 */
using System;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeView : ContentView
    {
        public ProgrammeView(Int32 id, Boolean updateStart = false)
        {
            this.InitializeComponent();
            // Bindings built above resolve against this view model once it is assigned as the
            // context.
            this.BindingContext = new ProgrammeViewModel(id, updateStart);
        }

        public ProgrammeView()
        {
            InitializeComponent();
        }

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
                    CreateEntry(nameof(ProgrammeViewModel.PD1FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD1), "0"),
                    CreateEntry(nameof(ProgrammeViewModel.PD2FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD2), "1"),
                    CreateEntry(nameof(ProgrammeViewModel.PD3FullVisible), nameof(ProgrammeViewModel.OuvrePetitDej), nameof(ProgrammeViewModel.NomPD3), "2"),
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
                    CreateEntry(nameof(ProgrammeViewModel.Dej1FullVisible), nameof(ProgrammeViewModel.OuvreDej), nameof(ProgrammeViewModel.NomDej1), "0"),
                    CreateEntry(nameof(ProgrammeViewModel.Dej2FullVisible), nameof(ProgrammeViewModel.OuvreDej), nameof(ProgrammeViewModel.NomDej2), "1"),
                    CreateEntry(nameof(ProgrammeViewModel.Dej3FullVisible), nameof(ProgrammeViewModel.OuvreDej), nameof(ProgrammeViewModel.NomDej3), "2"),
                    CreateLabel(nameof(ProgrammeViewModel.NomDej1), nameof(ProgrammeViewModel.Dej1LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomDej2), nameof(ProgrammeViewModel.Dej2LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomDej3), nameof(ProgrammeViewModel.Dej3LightVisible))
                }
            };
            lunch.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.DejeunerVisible));

            var collation = new StackLayout
            {
                Children =
                {
                    CreateEntry(nameof(ProgrammeViewModel.Col1FullVisible), nameof(ProgrammeViewModel.OuvreCollation), nameof(ProgrammeViewModel.NomCollation1), "0"),
                    CreateEntry(nameof(ProgrammeViewModel.Col2FullVisible), nameof(ProgrammeViewModel.OuvreCollation), nameof(ProgrammeViewModel.NomCollation2), "1"),
                    CreateEntry(nameof(ProgrammeViewModel.Col3FullVisible), nameof(ProgrammeViewModel.OuvreCollation), nameof(ProgrammeViewModel.NomCollation3), "2"),
                    CreateLabel(nameof(ProgrammeViewModel.NomCollation1), nameof(ProgrammeViewModel.Col1LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomCollation2), nameof(ProgrammeViewModel.Col2LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomCollation3), nameof(ProgrammeViewModel.Col3LightVisible))
                }
            };
            collation.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.CollationVisible));

            var diner = new StackLayout
            {
                Children =
                {
                    CreateEntry(nameof(ProgrammeViewModel.Diner1FullVisible), nameof(ProgrammeViewModel.OuvreDiner), nameof(ProgrammeViewModel.NomDiner1), "0"),
                    CreateEntry(nameof(ProgrammeViewModel.Diner2FullVisible), nameof(ProgrammeViewModel.OuvreDiner), nameof(ProgrammeViewModel.NomDiner2), "1"),
                    CreateEntry(nameof(ProgrammeViewModel.Diner3FullVisible), nameof(ProgrammeViewModel.OuvreDiner), nameof(ProgrammeViewModel.NomDiner3), "2"),
                    CreateLabel(nameof(ProgrammeViewModel.NomDiner1), nameof(ProgrammeViewModel.Diner1LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomDiner2), nameof(ProgrammeViewModel.Diner2LightVisible)),
                    CreateLabel(nameof(ProgrammeViewModel.NomDiner3), nameof(ProgrammeViewModel.Diner3LightVisible))
                }
            };
            diner.SetBinding(IsVisibleProperty, nameof(ProgrammeViewModel.DinerVisible));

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
                        lunch,
                        collation,
                        diner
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

        private static Frame CreateEntry(string visiblePath, string commandPath, string textPath, string parametre = null)
        {
            var frame = new Frame();
            frame.SetBinding(IsVisibleProperty, visiblePath);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            // Les commandes des repas attendent l'index du créneau, "0" à "2".
            tap.CommandParameter = parametre;
            frame.GestureRecognizers.Add(tap);

            // A null path leaves the frame without content.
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
