using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZENRAREN.Models
{
    /// <summary>
    /// Outils communs : journal, préférences, liens, messages et fondus.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// L'adresse de contact de l'app (celle de InfoViewModel.ContactBRANOREX).
        /// </summary>
        private const string adresseContact = "contact@fitness-club.example";

        public static void Print(string message)
        {
            Console.WriteLine("[ZENRAREN] " + message);
        }

        public static void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine("[ZENRAREN] " + message);
        }

        /// <summary>
        /// Si commune est faux, la clé appartient à l'utilisateur courant : elle est préfixée par son id,
        /// e.g. "12_Badges". Si commune est vrai, la clé est commune à l'appareil et reste telle quelle.
        /// </summary>
        private static string Cle(string key, bool commune)
        {
            return commune ? key : App.user.Id + "_" + key;
        }

        /// <summary>
        /// Types stockés : string, bool, int, long, float, DateTime.
        /// </summary>
        public static T GetData<T>(string key, T defaultValue, bool commune = false)
        {
            key = Cle(key, commune);
            object valeur = defaultValue;
            if (typeof(T) == typeof(string)) valeur = Preferences.Get(key, (string)valeur);
            else if (defaultValue is bool b) valeur = Preferences.Get(key, b);
            else if (defaultValue is int i) valeur = Preferences.Get(key, i);
            else if (defaultValue is long l) valeur = Preferences.Get(key, l);
            else if (defaultValue is float f) valeur = Preferences.Get(key, f);
            else if (defaultValue is DateTime d) valeur = Preferences.Get(key, d);
            return (T)valeur;
        }

        /// <summary>
        /// Une donnée de l'utilisateur en texte, "" si elle n'existe pas.
        /// </summary>
        public static string GetData(string key)
        {
            return GetData(key, "");
        }

        public static void SetData<T>(string key, T value, bool commune = false)
        {
            key = Cle(key, commune);
            object valeur = value;
            if (valeur is bool b) Preferences.Set(key, b);
            else if (valeur is int i) Preferences.Set(key, i);
            else if (valeur is long l) Preferences.Set(key, l);
            else if (valeur is float f) Preferences.Set(key, f);
            else if (valeur is DateTime d) Preferences.Set(key, d);
            else Preferences.Set(key, (string)valeur);
        }

        public static bool ContainsData(string key)
        {
            return Preferences.ContainsKey(Cle(key, false));
        }

        public static void OpenURL(string url)
        {
            _ = Launcher.OpenAsync(url);
        }

        public static void MessageContact(string email)
        {
            OpenURL("mailto:" + email);
        }

        /// <summary>
        /// Ouvre un mail à l'adresse de contact qui signale une erreur dans un contenu, e.g.
        /// ("recette", "12", "Salade niçoise").
        /// </summary>
        public static void SendErrorReport(string kind, string id, string title)
        {
            string sujet = "Signalement d'erreur : " + kind + " " + id;
            string corps = "Contenu : " + kind + "\nId : " + id + "\nTitre : " + title + "\n\nDescription de l'erreur :\n";
            OpenURL("mailto:" + adresseContact + "?subject=" + Uri.EscapeDataString(sujet) + "&body=" + Uri.EscapeDataString(corps));
        }

        public static async void Info(string message)
        {
            await Application.Current.MainPage.DisplayAlert("Information", message, "OK");
        }

        public static Task Fade(VisualElement view, double opacity, uint length = 250)
        {
            return view.FadeTo(opacity, length);
        }
    }
}
