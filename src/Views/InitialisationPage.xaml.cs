/*
 * Shows a splash page that fills App.data with app content and then opens the login page. It
 * compares the stored "Update" marker with one fetched from the server: if they differ, or none is
 * stored, it downloads the content, parses it and saves it to fichierJson; if they match, it reads
 * the saved file instead. A motivation phrase is then fetched and stored, and the login page opens
 * only if init was set. Every failure clears the marker and restarts, either through a fresh
 * InitialisationPage or a new RechercheMiseAJour call, so the next attempt downloads everything
 * again.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRAREN.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;


namespace ZENRAREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialisationPage : ContentPage
	{
		/// <summary>
		/// Set true only once App.data holds parsed content; the finally block in AppliqueMiseAjour
		/// opens the login page only when it is true.
		/// </summary>
		private bool init;
		/// <summary>
		/// This file sits in the BRANOREX folder that EnregistrementDonnees creates before writing.
		/// </summary>
		private readonly string fichierJson = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRANOREX/app_content.json");
		/// <summary>
		/// Pause in milliseconds after each status line, made zero by Sleep on desktop.
		/// </summary>
		private int delay = 1000;

		public InitialisationPage ()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar(this, false);
			// Desktop skips the connectivity check and goes straight to the update search.
			if (!App.desktop)
			{
				// When offline the page just stays idle until the user dismisses the alert.
				if (!TestConnexionInternet())
					return;
			}
			RechercheMiseAJour();
		}

		private bool TestConnexionInternet()
        {
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Attention", "L'application BRANOREX nécessite une connexion internet pour fonctionner.\n"
						+ "\n" + "Vérifiez que vous êtes bien connecté à un réseau (3G/4G/5G ou WiFi) et relancez l'application.", "Réessayer");
					// A new page reruns this constructor, so the connectivity check repeats after
					// the user taps the button.
					Application.Current.MainPage = new InitialisationPage();
				});
				return false;
			}
			return true;
		}

		async void RechercheMiseAJour ()
        {
			// The text is reset here, so each retry starts the status list over rather than adding
			// to it.
			Message.Text = "Préparation de la séance de sport...\n";
			// An empty result means nothing was ever stored or a failure cleared it, and this
			// forces a full download.
			string derniereMajLocale = Utils.GetData("Update", "", true);
			Utils.Print("derniere MAJ locale: " + derniereMajLocale);

			try
			{

				await Sleep();
				Message.Text += "\nOn commence par dérouler son tapis de sol. Et sans faire de pli, si possible.";

				await Sleep();
			
				var response = await App.httpClient.GetAsync ("https://content.example/app/json/update", HttpCompletionOption.ResponseContentRead);

				var content = "";
				if (response.IsSuccessStatusCode)
				{
					content = await response.Content.ReadAsStringAsync();
					Utils.Print("derniere MAJ locale: " + derniereMajLocale + " derniere MAJ disponible: " + content);
					// Not awaited; AppliqueMiseAjour catches its own errors and starts its own
					// retries.
					AppliqueMiseAjour(derniereMajLocale, content);
				}
				else
					// An error status is shown and retried like a failed connection.
					response.EnsureSuccessStatusCode();
			}
			catch (HttpRequestException)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Oups!", "L'application n'a pas réussi à se connecter au serveur de mise à jour.\n"
						+ "\n" + "Veuillez réessayer ultérieurement. (erreur code -1)", "Réessayer");
					App.httpClient.CancelPendingRequests();
					// The retry restarts the whole sequence after the user taps, with no limit on
					// attempts.
					RechercheMiseAJour();
				});
			}
			catch (Exception)
            {
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Oups!", "Une erreur s'est produite durant la tentative de mise à jour.\n"
						+ "\n" + "Veuillez réessayer ultérieurement. (erreur code -2)", "Réessayer");
					App.httpClient.CancelPendingRequests();
					RechercheMiseAJour();
				});
			}
		}

		async void AppliqueMiseAjour (string versionLocale, string updateVersion)
		{
			// For example, stored "A" and server "A" reads the saved file, while server "B" or
			// stored "" downloads again.
			if (versionLocale != updateVersion || versionLocale == "")
			{
				try
				{
					Message.Text += "\nLe coach ne devrait pas tarder...";

					await Sleep();
					var responseContenu = await App.httpClient.GetAsync("https://content.example/app/json/app_content.json", HttpCompletionOption.ResponseContentRead);
					if (responseContenu.IsSuccessStatusCode)
					{
						Message.Text += "\nApparemment, il est en train d'enfiler sa nouvelle tenue.";

						await Sleep();
						// ResponseContentRead buffers the body, so it can be read here as a string
						// and copied to the file afterwards.
						App.data = JsonConvert.DeserializeObject<Donnees>(await responseContenu.Content.ReadAsStringAsync());
						Utils.Print("Téléchargement MAJ effectué");

						await EnregistrementDonnees(responseContenu);
						// The marker is saved only after parsing succeeds, so a failed parse
						// leaves the old marker and the next launch compares against it.
						Utils.SetData("Update", updateVersion, true);
						init = true;
					}
					else
						responseContenu.EnsureSuccessStatusCode();
				}
				catch (HttpRequestException)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await DisplayAlert("Oups!", "L'application n'a pas réussi à télécharger la mise à jour.\n"
							+ "\n" + "Veuillez réessayer ultérieurement. (erreur code -3)", "Réessayer");
						// Clearing the marker makes the retry download the content again, whatever
						// the server returns.
						Utils.SetData("Update", "", true);
						init = false;
						App.httpClient.CancelPendingRequests();
						RechercheMiseAJour();
					});
				}
				catch (Exception)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await DisplayAlert("Oups!", "L'application n'a pas réussi à télécharger la mise à jour.\n"
							+ "\n" + "Veuillez réessayer ultérieurement. (erreur code -4", "Réessayer");
						Utils.SetData("Update", "", true);
						init = false;
						App.httpClient.CancelPendingRequests();
						RechercheMiseAJour();
					});
				}
			}
            else
            {
				Message.Text += "\nAllez, on se concentre, le coach vient d'arriver.";
				await Sleep();
				await LectureDonnees();                
            }
			// Runs after either branch; a failed request only logs and leaves any previously
			// stored phrase in place.
			try
			{ 
				Message.Text += "\nLe DJ est en place, derrière sa platine, avec du gros son.";
				await Sleep();
				var response = await App.httpClient.GetAsync("https://content.example/app/json/motivation", HttpCompletionOption.ResponseContentRead);
				// An error page is no phrase: the stored one is kept.
				response.EnsureSuccessStatusCode();
				var content = await response.Content.ReadAsStringAsync();
				Utils.SetData("PhraseMotivation", content, true);
				Utils.Print("Phrase de motivation: " + content);
			}
			catch (HttpRequestException ex)
			{
				Utils.Print (string.Format("Impossible de charger phrase de motivation. Exception http {0}", ex));
			}
			catch(Exception ex)
            {
				Utils.Print(string.Format("Impossible de charger phrase de motivation. Autre exception {0}", ex));
			}
			finally
			{ 
				// When init is false the page stays put; the retry a failed branch queued or the
				// new page it set carries on the work.
				if (init == true)
				{
					Message.Text += "\nC'est bon. Tout est prêt, la séance peut démarrer...";
					await Sleep();
					DemarrageApp ();
				}
			}
		}

		async Task EnregistrementDonnees(HttpResponseMessage data)
        {
			Message.Text += "\nOn attend les derniers retardataires...";
			await Sleep();

			// The same folder as fichierJson; if creating it fails, the error is only logged and
			// the write below then raises the alert.
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRANOREX");
			try
			{
				if (!Directory.Exists (folder))
				{
					Directory.CreateDirectory (folder);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine ("La création du répertoire BRANOREX échoué : {0}", e.ToString ());
			}

			try
			{
				// FileMode.Create overwrites any earlier file with the new content.
				using (var fs = new FileStream(fichierJson, FileMode.Create))
                { 
					await data.Content.CopyToAsync(fs);
				}            
			}
			catch (Exception ex)
            {
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert("Problème rencontré", "Erreur d'écriture des données.\n\n" + ex.Message, "Fermer");
				});
			}
		}

		async Task LectureDonnees()
        {
			Message.Text += "\nLes lacets sont bien serrés ? T'as pensé à tes accessoires ?";
			await Sleep();

			// A missing, empty or unparsable file each clears the marker and reloads this page,
			// which then takes the download path.
			if (File.Exists(fichierJson))
			{
				string contenuJson = File.ReadAllText(fichierJson);
				if (!string.IsNullOrEmpty (contenuJson))
				{
					Message.Text += "\nEt on n'oublie pas de prendre sa gourde pour s'hydrater !";
					await Sleep();
					try
					{
						App.data = JsonConvert.DeserializeObject<Donnees>(contenuJson);
						Utils.Print("Fichier local correctement parsé");
						init = true;
                    }
					catch(Exception ex)
                    {
						Utils.Print (ex.Message);
						init = false;
						Utils.SetData("Update", "", true);
						await DisplayAlert("Oups!", "Le fichier de mise à jour semble endommagé.\n\n" +
							"L'application va tenter de le retélécharger.", "Continuer");
						// init is false here, so the motivation step that follows won't navigate
						// away from the new page.
						Application.Current.MainPage = new InitialisationPage();
					}
				}
				else
				{
					init = false;
					Utils.SetData("Update", "", true);
					Message.Text += "\nOups, le coach a mis ses sneakers à l'envers...";
					await Sleep();
					Application.Current.MainPage = new InitialisationPage();
				}
			}
			else
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					Utils.SetData("Update", "", true);
					await DisplayAlert("Oups!", "L'application n'a pas réussi à charger le contenu.\n\n" +
						"Vérifiez que vous êtes bien connecté à internet et essayer de relancer l'application.", "Réessayer");
					Application.Current.MainPage = new InitialisationPage();
				});
			}
		}

		async void DemarrageApp ()
		{
			// The login page is chosen by orientation mode, and it replaces this page as the root.
			if (App.landscapeMode)
				Application.Current.MainPage = new LoginPageLS();
			else
				Application.Current.MainPage = new LoginPage();
		}

		async Task Sleep()
        {
			// The change is lasting: once set on desktop, delay stays zero for the life of the
			// page.
			if (App.desktop)
				delay = 0;
			await Task.Delay(delay);
        }
	}
}
