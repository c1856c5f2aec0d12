using System;
using System.Runtime.CompilerServices;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammeStartView : ContentView
    {
        public ProgrammeStartView(int id)
        {
            InitializeComponent();
            ProgrammeStartViewModel programmeStartViewModel = new ProgrammeStartViewModel(id);
            BindingContext = programmeStartViewModel;
            // Gives the view model a reference back to this view.
            programmeStartViewModel.programmeStartView = this;
        }


        public async void ScrollToInfos()
        {
            // Y is relative to Objectifs' parent, so this reaches the section only when that
            // parent starts at the scrolled content's top.
            await App.mainPage.mainScrollView.ScrollToAsync(0, Objectifs.Y, true);
        }
    }
}
