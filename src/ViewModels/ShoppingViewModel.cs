/*
 * Builds a shopping list covering one, three or seven days of a programme, starting at the current
 * day, and posts it as JSON to a server endpoint. The constructor clamps the day to at least 1 and
 * selects the one-day option; the Choix commands then switch between 1, 3 and 7 days. Submit
 * checks the email, then CreeListeCourses gathers each day's recipes, expands them into
 * ShoppingItem rows, sorts them by name and formats grouped text. EnvoieEmail posts that text,
 * shows an alert and hides the loader, after which control returns to the previous page through
 * the page reference that matches the orientation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using ZENRAREN.Models;
using ZENRAREN.Views;
using Xamarin.Forms;

namespace ZENRAREN.ViewModels
{
    class ShoppingViewModel : BindableObject
    {
        /// <summary>
        /// The constructor sets neither page; the one matching App.landscapeMode must be assigned
        /// before OnBackPage runs, or a NullReferenceException follows.
        /// </summary>
        public ShoppingPage shoppingPage;
        public ShoppingPageLS shoppingPageLS;

        /// <summary>
        /// 1-based day number within the programme; CreeListeCourses subtracts 1 to index
        /// Programme.Jours.
        /// </summary>
        private int _jourCourant;
        private Programme _programme;
        /// <summary>
        /// Number of days covered, always 1, 3 or 7, as set by ActiveOption.
        /// </summary>
        private int nbJours = 1;

        public Color Choix1Color { get; set; }
        public Color Choix2Color { get; set; }
        public Color Choix3Color { get; set; }
        /// <summary>
        /// After any OnChoix call exactly one of these is true, matching the option whose colour is
        /// the accent colour.
        /// </summary>
        public bool Choix1Valide { get; set; }
        public bool Choix2Valide { get; set; }
        public bool Choix3Valide { get; set; }
        public string Email { get; set; }
        public bool LoadingVisible { get; set; }
        public ICommand Choix1 { get; set; }
        public ICommand Choix2 { get; set; }
        public ICommand Choix3 { get; set; }
        public ICommand BackPage { get; set; }
        public ICommand Submit { get; set; }

        public ShoppingViewModel(Programme programme, int jourCourant)
        {
            // A jourCourant of 0 or below becomes 1, so the first Jours index used is never
            // negative.
            _jourCourant = Math.Max(1, jourCourant);
            _programme = programme;

            // Initialise les choix

            OnChoix1();

            // App.user must already be set; its Email pre-fills the field, and the notification
            // pushes it to the binding.
            Email = App.user.Email;
            OnPropertyChanged("Email");

            // Initialise les commandes

            Choix1 = new Command(OnChoix1);
            Choix2 = new Command(OnChoix2);
            Choix3 = new Command(OnChoix3);

            BackPage = new Command(OnBackPage);
            Submit = new Command(OnSubmit);
        }

        // Actions sur le clic des commandes

        private void OnChoix1()
        {
            ActiveOption(true, false, false);
        }

        private void OnChoix2()
        {
            ActiveOption(false, true, false);
        }

        private void OnChoix3()
        {
            ActiveOption(false, false, true);
        }

        /// <summary>
        /// Resets all three options to the text colour and unselected, then marks the chosen one
        /// with the accent colour and sets nbJours. The properties are plain auto-properties, so
        /// each change is announced by hand below.
        /// </summary>
        private void ActiveOption(bool op1, bool op2, bool op3)
        {
            // Both keys must exist in the application resources, or the lookup throws
            // KeyNotFoundException.
            Color textColor = (Color)Application.Current.Resources["AltTextColor"];
            Color activeColor = (Color)Application.Current.Resources["AccentColor"];

            Choix1Color = textColor;
            Choix2Color = textColor;
            Choix3Color = textColor;

            Choix1Valide = false;
            Choix2Valide = false;
            Choix3Valide = false;

            if(op1)
            {
                Choix1Color = activeColor;
                Choix1Valide = true;
                nbJours = 1;
            }

            if (op2)
            {
                Choix2Color = activeColor;
                Choix2Valide = true;
                nbJours = 3;
            }

            if (op3)
            {
                Choix3Color = activeColor;
                Choix3Valide = true;
                nbJours = 7;
            }

            OnPropertyChanged("Choix1Color");
            OnPropertyChanged("Choix1Valide");
            OnPropertyChanged("Choix2Color");
            OnPropertyChanged("Choix2Valide");
            OnPropertyChanged("Choix3Color");
            OnPropertyChanged("Choix3Valide");
        }

        /// <summary>
        /// Either hands off to CreeListeCourses, which leaves hiding the loader to EnvoieEmail, or
        /// shows an alert and hides the loader itself.
        /// </summary>
        private async void OnSubmit()
        {
            LoadingVisible = true;
            OnPropertyChanged("LoadingVisible");
            // Yields for 100 ms so the loader can be drawn before the work starts.
            await Task.Delay(100);

            if (!String.IsNullOrEmpty(this.Email))
            {
                // This is a format check only; nothing confirms that the address can receive mail.
                EmailAddressAttribute emailValidator = new EmailAddressAttribute();

                if (emailValidator.IsValid(this.Email))
                {
                    // Crée la liste de courses

                    CreeListeCourses();
                    // Skips hiding the loader. EnvoieEmail hides it once the post has ended.
                    return;
                }
                else
                {
                    // The alert is queued on the main thread and not awaited, so the loader is
                    // hidden below right away.
                    Device.BeginInvokeOnMainThread(
                        async () =>
                            await Application.Current.MainPage.DisplayAlert("Problème !", "L'email renseigné n'est pas valide.", "Fermer")
                    );
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(
                    async () =>
                        await Application.Current.MainPage.DisplayAlert("Problème !", "Aucun adresse mail n'a été renseignée.", "Fermer")
                );
            }

            LoadingVisible = false;
            OnPropertyChanged("LoadingVisible");
        }

        // Crée la liste de courses

        private async void CreeListeCourses()
        {
            string emailTo = this.Email;

            // Example: day 5 with the 3-day option gives jourStart 4 and jourStop 7, reading
            // Jours[4] to Jours[6], which are days 5 to 7; jourStop also serves as the last day in
            // the title.
            int jourStart = _jourCourant - 1;
            int jourStop = jourStart + nbJours;

            // Initialise le titre

            string numJour = nbJours > 1 ? "jours " + _jourCourant + " à " + jourStop : " jour " + _jourCourant;
            // Title example: day 5 over 3 days reads "jours 5 à 7", while a single day reads "
            // jour 5" with a leading space.
            string msgHeader = "Liste des courses Vitalis\n";
                        msgHeader += "Programme " + _programme.Nom + " - " + numJour + "\n\n";

            // Récupère les recettes du programme

            List<Recette> recettes = new List<Recette>();

            // Stops at the end of the programme, so a 7-day list near the end covers only the days
            // that remain, while the title still shows the full range.
            for (int i = 0; i < nbJours; i++)
            {
                int jourIndex = jourStart + i;

                if(jourIndex >= _programme.Jours.Length)
                {
                    break;
                }

                int jourId = _programme.Jours[jourIndex];
                // Each Jour contributes up to twelve recipes in slot order; a recipe used in
                // several slots or days is added again each time.
                Models.Jour jourP = App.data.Jour(jourId);

                // Petit déjeuner

                if(jourP.PetitDej > 0)
                    recettes.Add(App.data.Recette(jourP.PetitDej));

                if (jourP.PetitDej2 > 0)
                    recettes.Add(App.data.Recette(jourP.PetitDej2));

                if (jourP.PetitDej3 > 0)
                    recettes.Add(App.data.Recette(jourP.PetitDej3));

                // Dejeuner

                if (jourP.Dejeuner > 0)
                    recettes.Add(App.data.Recette(jourP.Dejeuner));

                if (jourP.Dejeuner2 > 0)
                    recettes.Add(App.data.Recette(jourP.Dejeuner2));

                if (jourP.Dejeuner3 > 0)
                    recettes.Add(App.data.Recette(jourP.Dejeuner3));

                // Collation

                if (jourP.Collation > 0)
                    recettes.Add(App.data.Recette(jourP.Collation));

                if (jourP.Collation2 > 0)
                    recettes.Add(App.data.Recette(jourP.Collation2));

                if (jourP.Collation3 > 0)
                    recettes.Add(App.data.Recette(jourP.Collation3));

                // Diner

                if (jourP.Diner > 0)
                    recettes.Add(App.data.Recette(jourP.Diner));

                if (jourP.Diner2 > 0)
                    recettes.Add(App.data.Recette(jourP.Diner2));

                if (jourP.Diner3 > 0)
                    recettes.Add(App.data.Recette(jourP.Diner3));

            }

            // Liste les ingrédients en évitant les doublons

            List<ShoppingItem> ingredients = new List<ShoppingItem>();

            for (int i = 0; i < recettes.Count; i++)
            {
                // Skips slot Ids that match no Recette, since Donnees.Recette returns null for
                // those.
                if(recettes[i] != null)
                { 
                    string recetteNom = recettes[i].Nom;

                    // PoidsInfo[j] is the quantity text for Ingredients[j].
                    for (int j = 0; j < recettes[i].Ingredients.Length; j++)
                    {
                        ShoppingItem item = new ShoppingItem();

                        // Si l'item ne fait pas parti d'une recette complementaire

                        if (!recettes[i].Complement)
                        {
                            int ingredientId = recettes[i].Ingredients[j];
                            Models.Ingredient ingredientP = App.data.Ingredient(ingredientId);

                            // The name comes from the ingredient table, and recette holds the
                            // recipe name for the " pour " suffix.
                            item.nom      = ingredientP.Nom;
                            item.quantite = recettes[i].PoidsInfo[j];
                            item.recette  = recetteNom;

                            ingredients.Add(item);
                        }
                        // Recette complémentaire
                        else
                        {
                            // A Complement recipe is listed under its own name once per
                            // Ingredients entry, with recette left empty so the line reads " en
                            // complément de repas".
                            item.nom = recettes[i].Nom;
                            item.quantite = recettes[i].PoidsInfo[j];
                            ingredients.Add(item);
                        }
                    }
                }
            }

            // Ordonne les ingredients

            ingredients.Sort((ShoppingItem x, ShoppingItem y) => String.Compare(x.nom, y.nom));

            // Formate les données du message

            List<string> accumList = new List<string>();

            // The sort puts equal names next to each other, and the grouping relies on that: each
            // name is printed once as a heading, followed by one "- quantity suffix" line per
            // entry. Example: two Farine entries give "Farine\n- 200 g pour X\n- 50 g pour Y".
            for (int i = 0; i < ingredients.Count; i++)
            {
                string ingredientNom = ingredients[i].nom;
                string ingredientPoids = ingredients[i].quantite;
                string ingredientRecette = !String.IsNullOrEmpty(ingredients[i].recette) ? " pour " + ingredients[i].recette : " en complément de repas";

                // The first time a name is seen it becomes a heading, preceded by a blank line
                // unless it is the first item.
                if (accumList.IndexOf(ingredientNom) == -1)
                {
                    accumList.Add(ingredientNom);

                    if(i > 0)
                        msgHeader += "\n\n";

                    msgHeader += ingredientNom;
                }

                // An entry with empty quantity text adds nothing beyond its heading.
                if (!String.IsNullOrEmpty(ingredientPoids))
                {
                    msgHeader += "\n- " + ingredientPoids;
                    msgHeader += ingredientRecette;
                }
            }

            // Envoi le message au server

            await EnvoieEmail(msgHeader, emailTo);

            // Vide la mémoire

            recettes = null;
            // The return to the previous page below happens only after EnvoieEmail has completed
            // and its alert has been closed.
            ingredients = null;

            // Retourne à la page précédente

            OnBackPage();
        }

        // Envoi la liste des courses

        async Task EnvoieEmail(string messageText, string recipient)
        {
            // The body is JSON with email and message keys; StringContent is built without a media
            // type, so it is sent as text/plain in UTF-8.
            string jsonData  = JsonConvert.SerializeObject(new ShoppingData() { email = recipient, message = messageText });
            HttpResponseMessage response = null;
            try
            {
                response = await App.httpClient.PostAsync("https://www.vitalis.example/app/gestion/helpers/app_shoppinglist_mail.php", new StringContent(jsonData));
            }
            catch (Exception) { }

            // Any non-success status, or a post that fails, gets the same generic alert.
            if (response != null && response.IsSuccessStatusCode)
            {
                // Both alerts are awaited, so the loader stays visible until the user closes them.
                await Application.Current.MainPage.DisplayAlert("Email envoyé !", "La liste de courses a été envoyée avec succès à l'adresse email " + recipient + ".\n\nL'arrivée du message peut parfois prendre plusieurs minutes.\n\nSi tu ne le vois pas, pense également à vérifier que le message n'a pas été placé dans les spams...", "Fermer");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Problème !", "Un problème est survenu lors de l'accès à notre serveur.\n\nMerci de réessayer ultérieurement.", "Fermer");
            }

            LoadingVisible = false;
            OnPropertyChanged("LoadingVisible");
        }

        // Retourne à la dernière page

        private async void OnBackPage()
        {
            if (App.landscapeMode)
            {
                shoppingPageLS.OnBackPage();
            }
            else
            {
                shoppingPage.OnBackPage();
            }
        }
    }

    /// <summary>
    /// One line of the list: nom groups the lines, quantite is shown after "- ", and an empty
    /// recette selects the " en complément de repas" suffix.
    /// </summary>
    public class ShoppingItem
    {
        public string nom { get; set; }
        public string quantite { get; set; }
        public string recette { get; set; } = "";
    }

    /// <summary>
    /// With Newtonsoft's default naming, the property names become the JSON keys email and message.
    /// </summary>
    class ShoppingData // Pour la sérialisation
    {
        public string email { get; set; }
        public string message { get; set; }
    }
}
