/*
 * Saves the user's pseudo, height and weight from bound text fields, and a portrait image either
 * captured with the camera or picked from files, through Utils.SetData. Each new image path is
 * stored under "Portrait", with "PortraitRotation" true only for camera captures on iOS. It is
 * then passed to App.profilViewModel and to each entry of App.miniProfilViewModel. Submit saves
 * the fields and then closes the modal page through OnBackPage, which hides the loader on the
 * landscape or portrait main page before popping.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ZENRAREN.Models;
using ZENRAREN.Views;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Plugin.FilePicker;

namespace ZENRAREN.ViewModels
{
    class InfosUserViewModel : BindableObject
    {
        #region Visual

        public string Pseudo { get; set; }
        public string Taille { get; set; }
        public string Poids { get; set; }

        /// <summary>
        /// LoadPhotoAsync sets this to the cached copy's path, or to null on a cancelled capture,
        /// and TakePhotoAsync reads it right after to decide whether to save anything.
        /// </summary>
        string photoPath { get; set; }

        #endregion

        #region Command

        public ICommand PrendrePhoto { get; set; }
        public ICommand SelectionnerImage { get; set; }

        public ICommand Submit { get; set; }
        public ICommand BackPage { get; set; }

        #endregion

        public InfosUserViewModel()
        {
            #region Command

            PrendrePhoto = new Command(OnPrendrePhoto);
            SelectionnerImage = new Command(OnSelectionnerImage);

            Submit = new Command(OnSubmit);
            BackPage = new Command(OnBackPage);

            #endregion
        }

        #region Photo handle

        async void OnPrendrePhoto()
        {
            await TakePhotoAsync();
        }

        async Task TakePhotoAsync()
        {
            try
            {
                // Any exception from capture, copying or the updates below is caught and only
                // printed, so the stored portrait stays as it was.
                var photo = await MediaPicker.CapturePhotoAsync();
                await LoadPhotoAsync(photo);

                if (!string.IsNullOrEmpty(photoPath))
                {
                    var ios = Device.RuntimePlatform == "iOS";
                    Utils.SetData("PortraitRotation", ios);
                    Utils.SetData("Portrait", photoPath);

                    App.profilViewModel.UpdateUserImage(photoPath);

                    for(int i = 0; i < App.miniProfilViewModel.Count; i++)
                        App.miniProfilViewModel[i].UpdateUserImage(photoPath, ios);

                    Utils.Print("Photo capturée: " + photoPath);
                }
            }
            catch (Exception ex)
            {   
                Utils.Print("Erreur: " + ex.Message);              
            }
            
        }

        async Task LoadPhotoAsync(FileResult photo)
        {
            // A null result means no photo was taken, and clearing photoPath stops an earlier
            // capture's path from being saved again.
            if (photo == null)
            {
                photoPath = null;
                return;
            }

            // save the file into local storage
            var newFile = System.IO.Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            // Both streams are disposed once the copy ends, before photoPath is set, so the saved
            // path points at a fully written file.
            using (var stream = await photo.OpenReadAsync())
            using (var newStream = System.IO.File.OpenWrite(newFile))
                await stream.CopyToAsync(newStream);

            photoPath = newFile;
        }

        async void OnSelectionnerImage()
        {
            await SelectPhotoAsync();
        }

        async Task SelectPhotoAsync()
        {
            try
            {
                string[] imageFileTypes = new string[] { "JPEG files (*.jpg)|*.jpg", "PNG files (*.png)|*.png" };

                FileData file = await CrossFilePicker.Current.PickFile(imageFileTypes);

                // A cancelled pick returns null and leaves the stored portrait unchanged.
                if (file == null)
                    return;

                string path = file.FilePath;

                // Picked images are never flagged for rotation, and their own path is stored
                // without a copy.
                Utils.SetData("PortraitRotation", false);
                Utils.SetData("Portrait", path);

                App.profilViewModel.UpdateUserImage(path);

                for(int i = 0; i < App.miniProfilViewModel.Count; i++)
                    App.miniProfilViewModel[i].UpdateUserImage(path, false);

                Utils.Print("Photo de la galerie sélectionnée: " + path);
            }
            catch (Exception ex)
            {
                Utils.Print("Erreur: " + ex.Message);
            }
        }

        #endregion

        #region Data Save

        void UpdateUserInfos()
        {
            if (!string.IsNullOrEmpty(Pseudo)) 
            {
                
                Utils.SetData("Pseudo", Pseudo);
                Utils.Print("Mise à jour pseudo : " + Pseudo);
            }

            // result stays 0 when Taille is null or unparsable, and height is then not saved.
            // Examples: "172" gives 172, "172.5" fails int parsing and its part before '.' gives
            // 172, "abc" gives 0.
            int result = 0;

            if (Taille != null) 
            {
                if (!int.TryParse(Taille, out result))
                    int.TryParse(Taille.Split('.')[0], out result);
            }

            if (result > 0) 
            {
                
                Utils.SetData("Taille", result);
                Utils.Print("Mise à jour taille : " + result);
            }

            float weight = 0.0f;

            // Invariant culture with Float style reads "72.5" as 72.5. "72,5" fails to parse,
            // because Float style does not allow a thousands separator, so the weight is skipped.
            if (Poids != null && float.TryParse(Poids, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out weight))
            {
                if (weight > 0.0f) 
                {
                    // "0.#" keeps at most one decimal in the current culture: 72.46 shows as 72.5
                    // and 72.0 as 72. Only the text in Poids is rounded; the float is stored as
                    // parsed.
                    string tmpWeight = string.Format("{0:0.#}", weight);
                    Poids = tmpWeight;

                    // The initial weight is written once, on the first positive save, so later
                    // variations are measured from it. The first save of 80 gives a variation of
                    // 0, and a later 77.5 gives -2.5.
                    if (!Utils.ContainsData("PoidsInitial"))
                        Utils.SetData("PoidsInitial", weight);

                    Utils.SetData("Poids", weight);
                    App.user.Poids = weight;

                    float initial = Utils.GetData("PoidsInitial", 0.0f);
                    float variation = weight - initial;

                    Utils.SetData("VariationPoids", variation);

                    Utils.Print("Mise à jour poids : " + tmpWeight);
                }
            }

            // Runs even when none of the fields above were saved.
            App.profilViewModel.UpdateUserInfos(false);
        }

        #endregion

        #region Button

        void OnSubmit()
        {
            UpdateUserInfos();
            OnBackPage();
        }

        void OnBackPage()
        {
            if (App.landscapeMode)
                App.mainPageLS.HideLoader();
            else
                App.mainPage.HideLoader();

            // The pop is not awaited, so this method returns before the modal closes; the loader
            // is already hidden by then.
            Application.Current.MainPage.Navigation.PopModalAsync(false);
        }

        #endregion
    }
}
