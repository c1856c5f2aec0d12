/*
 * Backs a small profile portrait that opens the profile tab when tapped; each instance adds itself
 * to App.miniProfilViewModel so that portrait changes can be pushed to every copy.
 */
using System.Windows.Input;
using Xamarin.Forms;
using ZENRAREN.Models;

namespace ZENRAREN.ViewModels
{
	public class MiniProfilViewModel : BindableObject
	{
		public Xamarin.Forms.ImageSource ImageProfil { get; set; }
		public int ProfilRotation { get; set; }
		public ICommand ShowProfil { get; set; }


		public MiniProfilViewModel() {

			App.miniProfilViewModel.Add(this);

			// Infos pour la portrait
			bool rotation = Utils.GetData("PortraitRotation", false);
			UpdateUserImage(App.user.Image, rotation);

			ShowProfil = new Command(OnShowProfil);
		}

		/// <summary>
		/// A null or empty path falls back to App.defaultUserImage; rotate false leaves any earlier
		/// 90-degree rotation in place.
		/// </summary>
		public void UpdateUserImage(string img, bool rotate) {
			if (string.IsNullOrEmpty(img)) {
				ImageProfil = App.defaultUserImage;
			} else {
				ImageProfil = img;
			}
			OnPropertyChanged("ImageProfil");

			if (rotate) {
				ProfilRotation = 90;
				OnPropertyChanged("ProfilRotation");
			}
		}

		private void OnShowProfil() {
			App.mainViewModel.OnTapProfilTab();
		}

	}
}
