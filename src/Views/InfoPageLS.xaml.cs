using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.ViewModels;

namespace ZENRAREN.Views
{
    /// <summary>
    /// Info page class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPageLS : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPageLS"/> class
        /// </summary>
        public InfoPageLS()
        {
            InitializeComponent();
            InfoViewModel infoViewModel = new InfoViewModel() { infoPageLS = this };
            BindingContext = infoViewModel;
            // The Version label is only created by InitializeComponent, so this must follow it.
            Version.Text = App.version;
        }

        /// <summary>
        /// Back page action
        /// </summary>
        public async void BackPage()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        protected override bool OnBackButtonPressed()
        {
            BackPage();
            // Returning true suppresses the default back handling, so only BackPage closes the
            // page.
            return true;
        }
    }
}
