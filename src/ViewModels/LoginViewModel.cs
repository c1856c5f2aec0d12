/*
 * Runs the login screen: it picks a random start image, restores the last user's saved credentials
 * from local storage, and validates the form when Submit runs. A valid submission goes to
 * VerifieAbonnementClub, which posts the credentials as JSON to a first login endpoint; if that
 * does not verify the account, VerifieAbonnementBRANOREX tries a second endpoint, and each success
 * path ends in StartApp, which replaces the main page. The two checks pass their results through
 * the fields errorStr, compteZendenor, zendenorError, continueVerif and abo_verifie, so the club
 * check has to run first. Failures are reported through AfficheErreur, which also hides the
 * loading overlay.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using ZENRAREN.Models;
using ZENRAREN.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZENRAREN.ViewModels
{
	/// <summary>
	/// Properties are plain auto-properties that raise no change events, so every change the view
	/// must see is followed by an explicit OnPropertyChanged with the property name.
	/// </summary>
	class LoginViewModel : BindableObject
	{
		public ImageSource StartImage { get; set; }

		public double ImageHeight { get; set; }

		public bool LoadingVisible { get; set; }

		/// <summary>
		/// Defaults to true. OnInfos clears it while its overlay is shown, so that overlay appears
		/// without the spinner.
		/// </summary>
		public bool RunningIndicator { get; set; } = true;

		/// <summary>
		/// Both placeholders are emptied by the focus commands and never restored.
		/// </summary>
		public string PlaceholderEmail { get; set; } = "Mon adresse email";

		public string PlaceholderPassword { get; set; } = "Mon mot de passe";

		public bool FormVisible { get; set; } = true;

		public string Email { get; set; }

		public string Password { get; set; }

		/// <summary>
		/// Set to true by whichever check verifies the account. The test after each check reads it
		/// to choose between StartApp and the next step.
		/// </summary>
		bool abo_verifie { get; set; }

		/// <summary>
		/// Holds the message AfficheErreur will show. It has to be assigned before each
		/// AfficheErreur call.
		/// </summary>
		string errorStr { get; set; }

		/// <summary>
		/// Keeps the club check's "password error" message, so the second check can show it if that
		/// endpoint does not know the email either.
		/// </summary>
		string zendenorError = "";

		public bool SeSouvenir { get; set; }

		/// <summary>
		/// True only when the club check answered "password error", meaning the club side knows
		/// this email.
		/// </summary>
		bool compteZendenor = false;

		/// <summary>
		/// True when the club error still lets the second check run. Only "email not found" and
		/// "password error" set it.
		/// </summary>
		bool continueVerif = false;

		public ICommand FocusEmail { get; set; }

		public ICommand FocusPassword { get; set; }

		public ICommand Submit { get; set; }

		public ICommand MotDePasseOublie { get; set; }

		public ICommand Infos { get; set; }

		public LoginViewModel()
		{
			// Random.Next has an exclusive upper bound, so imgRand is 1 to 6. In landscape mode
			// with imgRand 3, the resource becomes StartLS3.jpg.
			var imgRand = App.random.Next(1, 7);

			var ls = App.landscapeMode ? "LS" : "";

			StartImage = ImageSource.FromResource($"ZENRAREN.Images.Start.Start{ls}{imgRand}.jpg");
			ImageHeight = App.screenHeight;

			// "0" is the default returned when no user was saved, and the branch below treats it
			// as "no previous user".
			var lastUser = Utils.GetData("DernierUtilisateur", "0", true);

			Utils.Print($"dernier utilisateur connu {lastUser}");

			if (lastUser != "0")
			{
				App.user.Id = lastUser;

				// Email and Password are only filled in when AutoLogin was saved as true. The form
				// is filled but not submitted here.
				SeSouvenir = Utils.GetData("AutoLogin", false);
				OnPropertyChanged("SeSouvenir");

				if (SeSouvenir)
				{
					Email = Utils.GetData("Email", "");
					Password = Utils.GetData("Password", "");

					Utils.Print("Démarrage mode autologin");
				}
				else
				{
					Utils.Print("Démarrage mode login");
				}
			}

			OnPropertyChanged("FormVisible");

			Submit = new Command(OnSubmit);
			FocusEmail = new Command(OnFocusEmail);
			FocusPassword = new Command(OnFocusPassword);
			MotDePasseOublie = new Command(OnMotDePasseOublie);
			Infos = new Command(OnInfos);
		}

		void OnFocusEmail()
		{
			PlaceholderEmail = "";
			OnPropertyChanged("PlaceholderEmail");
		}

		void OnFocusPassword()
		{
			PlaceholderPassword = "";
			OnPropertyChanged("PlaceholderPassword");
		}

		/// <summary>
		/// The short delay gives the UI a chance to draw the loading overlay before validation and
		/// the network calls begin.
		/// </summary>
		async void OnSubmit()
		{
			LoadingVisible = true;
			OnPropertyChanged("LoadingVisible");
			await Task.Delay(100);
			ValidationFormulaire();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: empty email, email format, empty
		/// password. When App.GodMode is true, the format and password checks and both network
		/// checks are skipped.
		/// </summary>
		void ValidationFormulaire()
		{
			if (string.IsNullOrEmpty(Email))
			{
				errorStr = $"Aucun email n'a été entré.";
				AfficheErreur();
				return;
			}
			else
			{
				// A matching email sets App.GodMode before the format check, which is why that
				// check must come after this one.
				if (Email == "<GOD_MODE_CODE>")
				{
					App.GodMode = true;
				}
			}

			if (!new EmailAddressAttribute().IsValid(Email) && !App.GodMode)
			{
				errorStr = $"L'adresse email fournie ne semble pas valide.";
				AfficheErreur();
				return;
			}

			if (string.IsNullOrEmpty(Password) && !App.GodMode)
			{
				errorStr = $"Aucun mot de passe n'a été entré.";
				AfficheErreur();
				return;
			}

			// Fills App.user and local storage with fixed values and the "branorex" status, then
			// starts the app without any request.
			if (App.GodMode)
			{
				App.user.Id = "999999999";
				App.user.Email = "<GOD_MODE_CODE>";
				App.user.Pseudo = "<GOD_MODE_CODE>";
				App.user.Statut = "branorex";

				Utils.SetData("DernierUtilisateur", App.user.Id, true);
				Utils.SetData("Email", App.user.Email);
				Utils.SetData("Pseudo", App.user.Pseudo);
				Utils.SetData("Statut", "branorex");
				Utils.SetData("AutoLogin", SeSouvenir);

				StartApp();
			}
			else
			{
				VerifieAbonnementClub();
			}
		}

		async void VerifieAbonnementClub()
		{
			Utils.Print("Vérification Login Club");
			// Both flags are reset on each attempt, so an earlier attempt's club result cannot
			// steer this one.
			compteZendenor = continueVerif = false;

			var loginData = new LoginData()
			{
				email = Email,
				password = Password
			};

			// LoginData is serialized to JSON and sent as a StringContent body, which uses the
			// text/plain media type by default.
			var content = JsonConvert.SerializeObject(loginData);

			try
			{
				// Do an asynchronous POST
				HttpResponseMessage response = await App.httpClient.PostAsync("https://www.club-tonus.example/clubs/app/app_login.php", new StringContent(content));

				Utils.Print($" HttpCient response status: {response.StatusCode}");

				// Response is now a JSON object
				if (response.IsSuccessStatusCode)
				{
					var jsonResponse = await response.Content.ReadAsStringAsync();
					var signup = JsonConvert.DeserializeObject<Signup>(jsonResponse);

					Utils.Print(jsonResponse);

					if (signup.error)
					{
						// An errorInfo value not listed here leaves errorStr holding whatever it
						// held before.
						switch (signup.errorInfo)
						{
							case "database error":
								errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
								break;
							case "invite status":
								errorStr = $"Votre accès club n'est pas actif. Vous devez d'abord activer votre inscription via l'email que vous avez reçu de Club Tonus.";
								break;
							case "email not found":
								errorStr = $"Cet email n'a pas été trouvé dans la base de données.";
								continueVerif = true;
								break;
							case "password error":
								errorStr = $"Le mot de passe ne correspond pas à l'email utilisé.";
								compteZendenor = true;
								zendenorError = errorStr;
								continueVerif = true;
								break;
							case "email not valid":
								errorStr = $"L'adresse email fournie n'est pas valide.";
								break;
							case "missing fields":
								errorStr = $"Certaines informations essentielles n'ont pas été renseignées.";
								break;
						}

						Utils.Print($"Erreur verif club: {errorStr}");

						// Errors other than "email not found" and "password error" are shown here,
						// and the flow ends without trying the second endpoint.
						if (!continueVerif)
						{
							AfficheErreur();
							return;
						}
					}
					else
					{
						abo_verifie = true;

						App.user.Id = signup.uid;
						Utils.SetData("DernierUtilisateur", signup.uid, true);

						// Lowercases and then title-cases with the current culture, so "JEAN
						// dupont" becomes "Jean Dupont". A null pseudo throws here, and the catch
						// below reports it as a database error.
						signup.pseudo = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(signup.pseudo.ToLower());

						// A pseudo already stored on the device takes precedence over the one from
						// the server.
						App.user.Pseudo = Utils.ContainsData("Pseudo") ? Utils.GetData("Pseudo", signup.pseudo) : signup.pseudo;

						Utils.SetData("Pseudo", App.user.Pseudo);

						App.user.Email = Email;

						Utils.SetData("Email", Email);

						// The password is stored only when the user ticked the remember option.
						// Otherwise the saved password stays as it was.
						if (SeSouvenir)
						{
							Utils.SetData("Password", Password);
						}

						App.user.Inscription = signup.timestamp;
						Utils.SetData("Inscription", signup.timestamp);

						Utils.SetData("Statut", "club");

						App.user.Statut = "club";

						Utils.SetData("AutoLogin", SeSouvenir);

						Utils.Print("Abonnement club vérifié !");
					}
				}
				else
				{
					errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
					AfficheErreur();

					Utils.Print($"Erreur verif club: -1");
					return;
				}
			}
			catch (Exception _)
			{
				errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
				AfficheErreur();

				Utils.Print($"Erreur verif club: Exception");
				return;
			}

			// Reached only after a successful HTTP status, with either a verified account or an
			// error that set continueVerif.
			if (abo_verifie)
			{
				StartApp();
			}
			else
			{
				VerifieAbonnementBRANOREX();
			}
		}

		/// <summary>
		/// Second check against another endpoint. It reads compteZendenor and zendenorError, which
		/// were set by VerifieAbonnementClub.
		/// </summary>
		async void VerifieAbonnementBRANOREX()
		{
			Utils.Print("Vérification Login BRANOREX");

			var loginData = new LoginData()
			{
				email = Email,
				password = Password
			};

			var content = JsonConvert.SerializeObject(loginData);

			try
			{
				// Do an asynchronous POST
				HttpResponseMessage response = await App.httpClient.PostAsync("https://www.club-tonus.example/app/v2/app_login.php", new StringContent(content));
				if (response.IsSuccessStatusCode)
				{
					var jsonResponse = await response.Content.ReadAsStringAsync();
					var signup = JsonConvert.DeserializeObject<Signup>(jsonResponse);

					Utils.Print(jsonResponse);

					// Response is now a JSON object
					if (signup.error)
					{
						switch (signup.errorInfo)
						{
							case "database error":
								errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
								break;
							case "email not found":
								// If the club side knew the email but rejected the password, that
								// club message is shown instead of "not found".
								if (compteZendenor)
								{
									errorStr = zendenorError;
									AfficheErreur();
									return;
								}
								errorStr = $"Cet email n'a pas été trouvé dans notre base de données.";
								break;
							// A password error from this endpoint is shown at once and ends the
							// flow.
							case "password error":
								errorStr = $"Le mot de passe ne correspond pas à l'email utilisé.";
								AfficheErreur();
								return;
							case "email not valid":
								errorStr = $"L'adresse email fournie n'est pas valide.";
								break;
							case "missing fields":
								errorStr = $"Certaines informations essentielles n'ont pas été renseignées.";
								break;
							case "testaccess error":
								errorStr = $"Le mot de passe ne correspond pas au test user.";
								break;
						}

						// Every other error from this endpoint is shown and ends the flow here.
						Utils.Print($"Erreur verif branorex: {errorStr}");
						AfficheErreur();
						return;
					}
					else if (signup.abonne)
					{
						abo_verifie = true;

						App.user.Id = signup.uid;
						Utils.SetData("DernierUtilisateur", signup.uid, true);

						App.user.Pseudo = Utils.ContainsData("Pseudo") ? Utils.GetData("Pseudo", signup.pseudo) : signup.pseudo;

						Utils.SetData("Pseudo", App.user.Pseudo);

						App.user.Email = Email;

						Utils.SetData("Email", Email);

						if (SeSouvenir)
						{
							Utils.SetData("Password", Password);
						}

						App.user.Inscription = signup.timestamp;
						Utils.SetData("Inscription", signup.timestamp);

						var statut = signup.abonne ? "branorex" : "essai";

						Utils.SetData("Statut", statut);

						App.user.Statut = statut;

						Utils.SetData("AutoLogin", SeSouvenir);

						Utils.Print($"Abonnement BRANOREX vérifié ! Autologin:{SeSouvenir}");
					}
				}
				else
				{
					errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
					Utils.Print($"Erreur verif branorex: {errorStr}");
					AfficheErreur();
				}
			}
			catch (Exception _)
			{
				errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
				Utils.Print($"Erreur verif branorex: Exception {errorStr}");
				AfficheErreur();
			}

			if (abo_verifie)
			{
				StartApp();
			}
			else
			{
				RedirectToSubscriptionPage();
			}
		}

		/// <summary>
		/// The alert runs on the main thread. Accept ("OK") returns true and opens the membership
		/// page, while "Annuler" only closes it. The overlay is hidden either way.
		/// </summary>
		async void RedirectToSubscriptionPage()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				var answer = await Application.Current.MainPage.DisplayAlert("Echec !", $"Ton abonnement ne semble plus actif !\n\nTu vas être redirigé vers notre espace d'adhésion.", "OK", "Annuler");

				LoadingVisible = false;
				OnPropertyChanged("LoadingVisible");

				if (answer)
				{
					Utils.OpenURL("https://www.club-tonus.example/nos-abonnements");
				}
			});
		}

		/// <summary>
		/// Posts the credentials to the signup endpoint. A device-wide account counter caps
		/// signups: a stored count of 1 becomes 2 and is allowed, while a stored count of 2 becomes
		/// 3 and is refused before any request is made.
		/// </summary>
		async void EnregistreUtilisateur()
		{
			var nbComptes = Utils.GetData("NbComptes", 0, true);

			nbComptes++;

			if (nbComptes > 2)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.DisplayAlert("Création de compte échouée", $"Vous avez dépassé le nombre de comptes autorisés sur cette application !\n\nSi vous avez oublié vos identifiants, utilisez le lien \"Mot de passe oublié\".\n\nVous pouvez également nous contacter en appuyant sur l'icone \"i\", dans le bas droit l'écran.", "Fermer");

					LoadingVisible = false;
					OnPropertyChanged("LoadingVisible");
				});

				return;
			}

			var user = new LoginData()
			{
				email = Email,
				password = Password
			};

			// On success, the user is saved with the "essai" status, a welcome alert is shown, and
			// the app starts only after that alert is closed.
			var content = JsonConvert.SerializeObject(user);

			try
			{
				// Do an asynchronous POST
				HttpResponseMessage response = await App.httpClient.PostAsync("https://www.club-tonus.example/app/v2/app_signup.php", new StringContent(content));
				if (response.IsSuccessStatusCode)
				{
					var jsonResponse = await response.Content.ReadAsStringAsync();
					var signup = JsonConvert.DeserializeObject<Signup>(jsonResponse);

					Utils.Print(jsonResponse);

					// Response is now a JSON object
					if (signup.error)
					{
						switch (signup.errorInfo)
						{
							case "database error":
								errorStr = $"Un problème est survenu lors de l'accès à la base de données.\n\nMerci de réessayer ultérieurement.";
								break;
							case "email used":
								errorStr = $"Cet email est déjà utilisé.";
								break;
							case "email not valid":
								errorStr = $"L'adresse email fournie n'est pas valide.";
								break;
							case "missing fields":
								errorStr = $"Certaines informations essentielles n'ont pas été renseignées.";
								break;
							case "testaccess error":
								errorStr = $"Le mot de passe ne correspond pas au test user.";
								break;

						}

						AfficheErreur();

						return;
					}

					App.user.Id = signup.uid;
					App.user.Email = Email;
					App.user.Pseudo = signup.pseudo;
					App.user.Inscription = signup.timestamp;

					// The uid is stored under "UserId" and, below, also under
					// "DernierUtilisateur", which is the key the constructor reads.
					Utils.SetData("UserId", signup.uid.ToString());
					Utils.SetData("Email", Email);

					if (SeSouvenir)
					{
						Utils.SetData("Password", Password);
					}

					Utils.SetData("Pseudo", signup.pseudo);
					Utils.SetData("Statut", "essai");
					Utils.SetData("Inscription", signup.timestamp);
					Utils.SetData("DernierUtilisateur", signup.uid, true);
					Utils.SetData("AutoLogin", SeSouvenir);
					// The new count is saved only after a successful signup, so refused or failed
					// attempts do not use up the limit.
					Utils.SetData("NbComptes", nbComptes);

					Utils.Print($"Enregistrement utilisateur réussi !");

					LoadingVisible = false;
					OnPropertyChanged("LoadingVisible");

					await Application.Current.MainPage.DisplayAlert("Félicitations !", $"Tu as désormais accès à tout le contenu BRANOREX, gratuitement, pendant 15 jours.\n\nNous espérons que cette application te donnera pleinement satisfaction.\n\nBienvenue et bon sport !\n\nL' équipe de Club Tonus", "Fermer");

					StartApp();
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Problème !", $"Un problème est survenu lors de l'accès à notre serveur.\n\nMerci de réessayer ultérieurement.", "Fermer");
					LoadingVisible = false;
					OnPropertyChanged("LoadingVisible");
				}
			}
			catch (Exception ex)
			{
				// Exceptions may arrive off the UI thread, so the alert and overlay change are
				// marshalled to the main thread.
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.DisplayAlert("Problème !", $"Un problème est survenu lors de l'accès à notre serveur.\n\nMerci de réessayer ultérieurement.", "Fermer");
					LoadingVisible = false;
					OnPropertyChanged("LoadingVisible");
				});
			}
		}

		async void AfficheErreur()
		{
			// Waits until the alert is dismissed before hiding the overlay. It then cancels every
			// pending request on the shared App.httpClient, not only this screen's requests.
			await Application.Current.MainPage.DisplayAlert("Problème !", errorStr, "Fermer");

			LoadingVisible = false;
			OnPropertyChanged("LoadingVisible");
			App.httpClient.CancelPendingRequests();
		}

		async void OnMotDePasseOublie()
		{
			string abonneBRANOREX = "";

			if (Device.RuntimePlatform == Device.Android)
			{
				abonneBRANOREX = "Je suis abonné Club Tonus ou Google Play";
			}
			else if (Device.RuntimePlatform == Device.iOS)
			{
				abonneBRANOREX = "Je suis abonné Club Tonus ou App Store";
			}
			else
			{
				abonneBRANOREX = "Je suis abonné Club Tonus";
			}

			string abonneClub = "Je suis abonné par mon club";

			// The chosen label comes back as a string and is compared with the two option texts.
			// "Annuler" or a dismissed sheet matches neither, so nothing opens.
			string action = await Application.Current.MainPage.DisplayActionSheet("Réinitialisation du mot de passe !", "Annuler", null, abonneBRANOREX, abonneClub);

			if (action == abonneBRANOREX)
			{
				Utils.OpenURL("https://www.club-tonus.example/mon-compte/lost-password");
			}

			if (action == abonneClub)
			{
				Utils.OpenURL("https://www.club-tonus.example/clubs/lost_password.php");
			}
		}

		/// <summary>
		/// Shows the overlay without its spinner while the info page loads, choosing the LS variant
		/// in landscape mode.
		/// </summary>
		async void OnInfos()
		{
			RunningIndicator = false;
			LoadingVisible = true;
			OnPropertyChanged("RunningIndicator");
			OnPropertyChanged("LoadingVisible");

			await Task.Delay(100);

			if (App.landscapeMode)
			{
				// PushModalAsync completes once the page has been pushed, not when it closes, so
				// the overlay is restored straight after the push.
				await Application.Current.MainPage.Navigation.PushModalAsync(new InfoPageLS(), false);
			}
			else
			{
				await Application.Current.MainPage.Navigation.PushModalAsync(new InfoPage(), false);
			}

			LoadingVisible = false;
			RunningIndicator = true;
			OnPropertyChanged("LoadingVisible");
			OnPropertyChanged("RunningIndicator");
		}

		/// <summary>
		/// Replacing MainPage with a new NavigationPage drops the login page, so back navigation
		/// cannot return to it.
		/// </summary>
		async void StartApp()
		{
			Utils.Print($"Démarrage appli pour utilisateur : id:{App.user.Id} email:{App.user.Email} pseudo:{App.user.Pseudo} statut:{App.user.Statut} Inscription:{App.user.Inscription}");

			if (App.landscapeMode)
			{
				Application.Current.MainPage = new NavigationPage(new MainPageLS());
			}
			else
			{
				Application.Current.MainPage = new NavigationPage(new MainPage());
			}
		}
	}

	/// <summary>
	/// Response shape deserialized from the login and signup endpoints. On success, uid, pseudo and
	/// timestamp are read; on failure, error and errorInfo are read.
	/// </summary>
	public class Signup
	{
		public string uid { get; set; }
		public string pseudo { get; set; }
		/// <summary>
		/// Copied unchanged into App.user.Inscription and stored under "Inscription".
		/// </summary>
		public long timestamp { get; set; }

		public int role { get; set; }

		/// <summary>
		/// Decides in VerifieAbonnementBRANOREX whether a response with no error counts as an
		/// active subscription.
		/// </summary>
		public bool abonne { get; set; }
		public bool error { get; set; }
		public string errorInfo { get; set; }


	}

}
