// Les outils des tests : le serveur stand-in (stubs/Server) lancé sur un port libre de la boucle
// locale avec un dossier de données neuf, ses comptes ajoutés par sa propre commande, et le
// téléphone stand-in (stubs/Device) lancé comme processus fils, avec son propre --data, qui reçoit
// des commandes sur son entrée standard et dont on lit ce qu'il imprime ; au besoin, devant le
// serveur, un autre qui répond par une erreur, ou ne répond pas, sur certains chemins.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ZENRAREN.Tests
{
    [CollectionDefinition("Serveur")]
    public class CollectionServeur : ICollectionFixture<Serveur> { }

    public sealed class Serveur : IDisposable
    {
        public string Url { get; }
        public string Donnees { get; }
        readonly Process processus;
        readonly List<string> dossiers = new List<string>();
        readonly List<HttpListener> pannes = new List<HttpListener>();

        // Les dll construites avec les tests (voir ZENRAREN.Tests.csproj)
        public static string Dll(string projet) =>
            typeof(Serveur).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == projet).Value;

        public Serveur()
        {
            Url = "http://127.0.0.1:" + PortLibre();
            Donnees = NouveauDossier();
            processus = Lance(Dll("Server"), "--urls", Url, "--data", Donnees);
            processus.BeginOutputReadLine();
            processus.BeginErrorReadLine();
            using (var http = new HttpClient())
                for (var fin = DateTime.Now.AddSeconds(60); ; Thread.Sleep(200))
                {
                    try
                    {
                        if (http.GetAsync(Url + "/app/json/update").Result.IsSuccessStatusCode)
                            break;
                    }
                    catch (AggregateException) { }
                    if (processus.HasExited || DateTime.Now > fin)
                        throw new Exception("le serveur stand-in ne répond pas sur " + Url);
                }
        }

        static int PortLibre()
        {
            var ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            return port;
        }

        // Un serveur devant celui-ci, qui répond sur les chemins donnés par le statut donné (0 : la
        // connexion est coupée sans réponse) et lui passe les autres requêtes ; rend son adresse,
        // pour --server
        public string Panne(int statut, params string[] chemins)
        {
            string url = "http://127.0.0.1:" + PortLibre();
            var ecoute = new HttpListener();
            ecoute.Prefixes.Add(url + "/");
            ecoute.Start();
            pannes.Add(ecoute);
            System.Threading.Tasks.Task.Run(async () =>
            {
                using (var http = new HttpClient())
                    while (ecoute.IsListening)
                    {
                        var contexte = await ecoute.GetContextAsync();
                        bool enPanne = chemins.Contains(contexte.Request.Url.AbsolutePath);
                        if (enPanne && statut == 0)
                        {
                            contexte.Response.ContentLength64 = 1;   // annoncé, jamais envoyé
                            contexte.Response.Abort();
                            continue;
                        }
                        byte[] corps = System.Text.Encoding.UTF8.GetBytes("Erreur interne");
                        int code = statut;
                        if (!enPanne)
                        {
                            var requete = new HttpRequestMessage(new HttpMethod(contexte.Request.HttpMethod), Url + contexte.Request.Url.PathAndQuery);
                            if (contexte.Request.HasEntityBody)
                                requete.Content = new StreamContent(contexte.Request.InputStream);
                            var reponse = await http.SendAsync(requete);
                            code = (int)reponse.StatusCode;
                            corps = await reponse.Content.ReadAsByteArrayAsync();
                        }
                        contexte.Response.StatusCode = code;
                        contexte.Response.OutputStream.Write(corps);
                        contexte.Response.Close();
                    }
            });
            return url;
        }

        public string NouveauDossier()
        {
            var d = Path.Combine(Path.GetTempPath(), "zenraren-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            dossiers.Add(d);
            return d;
        }

        // Un fichier livré avec le serveur (son contenu, data/)
        public static string Contenu(string nom) => File.ReadAllText(Path.Combine(Path.GetDirectoryName(Dll("Server")), "data", nom));

        // account add EMAIL PASSWORD PSEUDO (--club [--invite] | --app [--subscribed]) ; rend ce qu'il
        // imprime ("... uid N, ...")
        public string Compte(params string[] arguments)
        {
            using (var p = Lance(Dll("Server"), new[] { "--data", Donnees, "account", "add" }.Concat(arguments).ToArray()))
            {
                string sortie = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, "account add " + string.Join(" ", arguments) + " : " + sortie);
                return sortie;
            }
        }

        // Lance le téléphone sur ce serveur (un --data neuf si les options n'en donnent pas), lui
        // passe les commandes (une par ligne) puis la fin de l'entrée, et rend ce qu'il a imprimé
        public string Appareil(string commandes, params string[] options)
        {
            var arguments = new List<string>();
            if (!options.Contains("--server"))
                arguments.AddRange(new[] { "--server", Url });
            if (!options.Contains("--data"))
                arguments.AddRange(new[] { "--data", NouveauDossier() });
            arguments.AddRange(options);
            using (var p = Lance(Dll("Device"), arguments.ToArray()))
            {
                var erreurs = p.StandardError.ReadToEndAsync();
                var sortie = p.StandardOutput.ReadToEndAsync();
                try
                {
                    p.StandardInput.Write(commandes);
                    p.StandardInput.Close();
                }
                catch (IOException) { }   // arrêté avant de lire : son code et sa sortie le disent

                if (!p.WaitForExit(300000))
                {
                    p.Kill(true);
                    throw new TimeoutException("le téléphone ne s'est pas arrêté :\n" + sortie.Result);
                }
                Assert.True(p.ExitCode == 0, "le téléphone s'est arrêté sur le code " + p.ExitCode + " :\n" + sortie.Result + erreurs.Result);
                return sortie.Result + erreurs.Result;
            }
        }

        // Ce que tape l'utilisateur pour se connecter
        public static string Connexion(string email, string motDePasse = "secret") =>
            "type Email " + email + "\ntype Password " + motDePasse + "\ntap C'est parti !\n";

        // L'abonné connecté sur le téléphone de ce dossier, puis les commandes
        public string Connecte(string email, string donnees, string commandes, params string[] options) =>
            Appareil(Connexion(email) + commandes, new[] { "--data", donnees }.Concat(options).ToArray());

        // Ce qu'a imprimé la n-ième fois que la commande a été passée, jusqu'à la commande suivante
        public static string Suite(string sortie, string commande, int fois = 1)
        {
            int i = -1;
            for (int n = 0; n < fois; n++)
                i = sortie.IndexOf("\n> " + commande + "\n", i + 1, StringComparison.Ordinal);
            Assert.True(i >= 0, "pas de « " + commande + " » (" + fois + ") dans :\n" + sortie);
            int fin = sortie.IndexOf("\n> ", i + 1, StringComparison.Ordinal);
            return sortie.Substring(i + 1, (fin < 0 ? sortie.Length : fin) - i - 1);
        }

        // Le dernier écran imprimé après la commande (une page qui s'en va est imprimée avant celle
        // qui la remplace)
        public static string Apres(string sortie, string commande, int fois = 1)
        {
            var ecrans = Ecrans(Suite(sortie, commande, fois));
            Assert.True(ecrans.Count > 0, sortie);
            return ecrans[ecrans.Count - 1];
        }

        // Les préférences gardées par le téléphone de ce dossier (preferences.json), clé -> valeur
        public static Dictionary<string, string> Preferences(string donnees) =>
            File.Exists(Path.Combine(donnees, "preferences.json"))
            ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(donnees, "preferences.json")))
            : new Dictionary<string, string>();

        public static void Preferences(string donnees, Dictionary<string, string> prefs) =>
            File.WriteAllText(Path.Combine(donnees, "preferences.json"), System.Text.Json.JsonSerializer.Serialize(prefs));

        // Les écrans imprimés, dans l'ordre : de "== Page ==" à "== end =="
        public static List<string> Ecrans(string sortie) =>
            Regex.Matches(sortie, @"^== (?!end ==).*?^== end ==$", RegexOptions.Multiline | RegexOptions.Singleline).Select(m => m.Value).ToList();

        static Process Lance(string dll, params string[] arguments)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(dll),
            };
            info.ArgumentList.Add(dll);
            foreach (var a in arguments)
                info.ArgumentList.Add(a);
            return Process.Start(info);
        }

        public void Dispose()
        {
            if (!processus.HasExited)
                processus.Kill(true);
            processus.Dispose();
            foreach (var p in pannes)
                p.Close();
            foreach (var d in dossiers)
                try { Directory.Delete(d, true); } catch (IOException) { }
        }
    }
}
