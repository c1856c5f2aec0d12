using System;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeView : ContentView
    {
        /// <summary>
        /// updateStart defaults to false and is passed on unchanged.
        /// </summary>
        public ProgrammeView(Int32 id, Boolean updateStart = false)
        {
            this.InitializeComponent();
            // Each view creates its own view model for the given id.
            this.BindingContext = new ProgrammeViewModel(id, updateStart);
        }
    }
}
