using System;
using System.Linq;
using Xamarin.Forms;
using ZENRAREN.Models;
using ZENRAREN.ViewModels;
using ZENRAREN;

namespace ZENRAREN.Views
{
	public partial class ProgrammesViewLS : ContentView
	{
		public ProgrammesViewModel vm { set; get; } = new ProgrammesViewModel();
		public ProgrammesViewLS()
		{

			InitializeComponent();
			vm.programmesViewLS = this;
			BindingContext = this.vm;

			// An empty separator array splits on any whitespace, so runs of spaces and newlines
			// become single spaces.
			Accroche.Text = string.Join(" ", Accroche.Text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => x.Trim()));

			// Every resize shows the illustration; nothing here hides it again.
			ProgrammeFrame.SizeChanged += (sender, e) =>
			{
				ProgrammeIllustration.IsVisible = true;

			};

		}

	}
}
