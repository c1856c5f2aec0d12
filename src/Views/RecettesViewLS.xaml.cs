/*
 * Builds the view, gives it a new view model that holds a reference back to it, and tidies the
 * whitespace in its tagline text.
 */
using System;
using System.Linq;
using ZENRAREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecettesViewLS : ContentView
    {
        public RecettesViewLS()
        {
            // Must run first, since it creates Accroche.
            InitializeComponent();

            var viewmodel = new RecettesViewModel();
            viewmodel.recettesViewLS = this;

            BindingContext = viewmodel;

            // An empty separator array splits on any whitespace, so "  a\n  b " becomes "a b".
            Accroche.Text = String.Join(" ", Accroche.Text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => x.Trim()));
        }
    }
}
