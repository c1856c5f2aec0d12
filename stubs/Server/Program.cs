// Stand-in du serveur web de l'application : les hôtes que nomme le code (www.coachapp.example,
// content.example, www.club-tonus.example, www.club-sante.example, www.video-coaching.example,
// www.vitalis.example) ne comptent pas, seuls le chemin et la requête. Il sert le contenu (version,
// catalogue app_content.json, phrase de motivation, fichiers de data/), les comptes club et appli
// (connexion, dernière connexion), les liens vidéo des séances et l'envoi de la liste de courses
// (écrite dans une boîte d'envoi sous --data).
// Démarrage : dotnet run --project stubs/Server -- [--urls http://127.0.0.1:5080] [--data DIR]
// Compte : dotnet run --project stubs/Server -- --data DIR account add EMAIL PASSWORD PSEUDO (--club [--invite] | --app [--subscribed])
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Nodes;

var dossierDonnees = Path.GetFullPath(Valeur("--data") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zenraren-server"));
Directory.CreateDirectory(dossierDonnees);
var comptes = new Comptes(dossierDonnees);

if (args.Contains("account"))
{
    return comptes.Commande(args);
}

// Le contenu livré (data/) est copié à côté de la dll
var contenu = Path.Combine(AppContext.BaseDirectory, "data");
// Durée (en secondes) de chaque séance du catalogue, par id
var durees = JsonNode.Parse(File.ReadAllText(Path.Combine(contenu, "app_content.json")))["seance"].AsArray()
    .ToDictionary(s => (int)s["Id"], s => (int)s["Duree"]);
var fichiersVideo = new[] { "480.mp4", "720.mp4", "1080.mp4", "hls.m3u8" };
var verrouEnvoi = new object();

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

// Contenu
app.MapGet("/app/json/update", () => Texte("update"));
app.MapGet("/app/json/motivation", () => Texte("motivation"));
app.MapGet("/app/json/app_content.json", () => Results.Text(File.ReadAllText(Path.Combine(contenu, "app_content.json")), "application/json; charset=utf-8"));

// Connexion : le corps est le JSON de LoginData {email, password}, envoyé en text/plain
app.MapPost("/clubs/app/app_login.php", async (HttpRequest req) => Connexion(await Corps(req), "club"));
app.MapPost("/app/v2/app_login.php", async (HttpRequest req) => Connexion(await Corps(req), "app"));
app.MapGet("/clubs/app/app_last_connection.php", (HttpRequest req) => DerniereConnexion(req, "club"));
app.MapGet("/app/v2/app_last_connection.php", (HttpRequest req) => DerniereConnexion(req, "app"));

// Vidéo : le corps est le JSON de SeanceData {vid, user_id, user_email, user_type}
app.MapPost("/app/gestion/helpers/app_get_video.php", async (HttpRequest req) =>
{
    var corps = await Corps(req);
    int? vid = Entier(corps, "vid"), uid = Entier(corps, "user_id");
    var compte = comptes.ParUid(uid?.ToString());
    bool accorde = vid != null && durees.ContainsKey(vid.Value) && compte != null && compte.Acces
        && string.Equals(compte.Email, Chaine(corps, "user_email"), StringComparison.OrdinalIgnoreCase);
    Console.WriteLine($"[serveur] vidéo {vid} pour l'utilisateur {uid} : {(accorde ? "accordée" : "refusée")}");
    if (!accorde)
    {
        return Results.Json(new { error = true });
    }
    string lien = $"{req.Scheme}://{req.Host}/videos/{vid}/";
    return Results.Json(new
    {
        vid, user_id = uid, user_email = compte.Email, user_type = Chaine(corps, "user_type"),
        stream480 = lien + "480.mp4", stream720 = lien + "720.mp4", stream1080 = lien + "1080.mp4", streamHls = lien + "hls.m3u8",
        error = false
    });
});
app.MapMethods("/videos/{vid:int}/{fichier}", new[] { "GET", "HEAD" }, (int vid, string fichier, HttpResponse rep) =>
{
    if (!durees.TryGetValue(vid, out int duree) || !fichiersVideo.Contains(fichier))
    {
        return Results.NotFound();
    }
    rep.Headers["Content-Duration"] = duree.ToString();
    return Results.Text($"vidéo de la séance {vid} ({fichier}, {duree} s)", fichier.EndsWith(".m3u8") ? "application/vnd.apple.mpegurl" : "video/mp4");
});

// Liste de courses : le corps est le JSON de ShoppingData {email, message}
app.MapPost("/app/gestion/helpers/app_shoppinglist_mail.php", async (HttpRequest req) =>
{
    var corps = await Corps(req);
    string email = Chaine(corps, "email"), message = Chaine(corps, "message");
    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(message))
    {
        return Results.BadRequest(new { error = true, errorInfo = "missing fields" });
    }
    string mail = $"To: {email}\nSubject: Liste des courses\nDate: {DateTime.UtcNow:R}\nContent-Type: text/plain; charset=utf-8\n\n{message}\n";
    string chemin;
    lock (verrouEnvoi)
    {
        var boite = Path.Combine(dossierDonnees, "outbox");
        Directory.CreateDirectory(boite);
        chemin = Path.Combine(boite, $"{Directory.GetFiles(boite).Length + 1:0000}.eml");
        File.WriteAllText(chemin, mail);
    }
    Console.WriteLine($"[serveur] mail écrit dans {chemin} :\n{mail}");
    return Results.Json(new { error = false });
});

Console.WriteLine($"[serveur] comptes et boîte d'envoi dans {dossierDonnees}");
app.Run();
return 0;

string Valeur(string nom)
{
    int i = Array.IndexOf(args, nom);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
}

IResult Texte(string fichier) => Results.Text(File.ReadAllText(Path.Combine(contenu, fichier)).Trim(), "text/plain; charset=utf-8");

IResult Connexion(JsonObject corps, string type)
{
    string email = Chaine(corps, "email"), motDePasse = Chaine(corps, "password"), erreur = null;
    Compte compte = null;
    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(motDePasse)) erreur = "missing fields";
    else if (!new EmailAddressAttribute().IsValid(email)) erreur = "email not valid";
    else if ((compte = comptes.Trouve(type, email)) == null) erreur = "email not found";
    else if (compte.MotDePasse != motDePasse) erreur = "password error";
    else if (type == "club" && !compte.InvitationActive) erreur = "invite status";
    Console.WriteLine($"[serveur] connexion {type} {email} : {erreur ?? "ok"}");
    if (erreur != null)
    {
        return Results.Json(new { error = true, errorInfo = erreur });
    }
    return Results.Json(new { error = false, errorInfo = "", uid = compte.Uid, pseudo = compte.Pseudo, timestamp = compte.Inscription, abonne = compte.Abonne, role = 0 });
}

IResult DerniereConnexion(HttpRequest req, string type)
{
    bool trouve = comptes.NoteConnexion(type, req.Query["uid"]);
    return trouve ? Results.Json(new { error = false }) : Results.Json(new { error = true, errorInfo = "uid not found" });
}

static async Task<JsonObject> Corps(HttpRequest req)
{
    string texte = await new StreamReader(req.Body).ReadToEndAsync();
    try { return JsonNode.Parse(texte) as JsonObject ?? new JsonObject(); }
    catch (JsonException) { return new JsonObject(); }
}

static string Chaine(JsonObject o, string cle) => o[cle] is JsonValue v && v.TryGetValue(out string s) ? s : null;

static int? Entier(JsonObject o, string cle) => o[cle] is JsonValue v && v.TryGetValue(out int i) ? i : null;

class Compte
{
    public string Uid { get; set; }
    public string Email { get; set; }
    public string MotDePasse { get; set; }
    public string Pseudo { get; set; }
    public string Type { get; set; }
    public bool InvitationActive { get; set; }
    public bool Abonne { get; set; }
    public long Inscription { get; set; }
    public string DerniereConnexion { get; set; }
    // Un membre club entre si son invitation est activée, un compte appli s'il est abonné
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Acces => Type == "club" ? InvitationActive : Abonne;
}

/// <summary>
/// Les comptes, dans comptes.json sous --data, relus à chaque requête : la commande account add
/// (un autre processus) peut en ajouter pendant que le serveur tourne. Un fichier verrou sérialise
/// les accès des deux processus.
/// </summary>
class Comptes
{
    readonly string fichier;

    public Comptes(string dossier)
    {
        fichier = Path.Combine(dossier, "comptes.json");
    }

    T Verrouille<T>(Func<List<Compte>, T> action)
    {
        FileStream verrou = null;
        for (int essai = 0; verrou == null; essai++)
        {
            try { verrou = new FileStream(fichier + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
            catch (IOException) when (essai < 400) { Thread.Sleep(25); }
        }
        using (verrou)
        {
            var liste = File.Exists(fichier) ? JsonSerializer.Deserialize<List<Compte>>(File.ReadAllText(fichier)) : new List<Compte>();
            return action(liste);
        }
    }

    void Ecrit(List<Compte> liste)
    {
        File.WriteAllText(fichier + ".tmp", JsonSerializer.Serialize(liste, new JsonSerializerOptions { WriteIndented = true }));
        File.Move(fichier + ".tmp", fichier, true);
    }

    public Compte Trouve(string type, string email) =>
        Verrouille(l => l.Find(c => c.Type == type && string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase)));

    public Compte ParUid(string uid) => Verrouille(l => l.Find(c => c.Uid == uid));

    public bool NoteConnexion(string type, string uid) => Verrouille(l =>
    {
        var compte = l.Find(c => c.Type == type && c.Uid == uid);
        if (compte == null) return false;
        compte.DerniereConnexion = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        Ecrit(l);
        return true;
    });

    /// <summary>
    /// account add EMAIL PASSWORD PSEUDO (--club [--invite] | --app [--subscribed]), --data DIR
    /// avant ou après le verbe. Seule cette commande rend un compte abonné.
    /// </summary>
    public int Commande(string[] args)
    {
        var mots = new List<string>();
        var options = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" || args[i] == "--urls") i++;
            else if (args[i].StartsWith("--")) options.Add(args[i]);
            else mots.Add(args[i]);
        }
        bool club = options.Contains("--club"), appli = options.Contains("--app");
        if (mots.Count != 5 || mots[0] != "account" || mots[1] != "add" || club == appli
            || options.Except(new[] { "--club", "--invite", "--app", "--subscribed" }).Any()
            || (club && options.Contains("--subscribed")) || (appli && options.Contains("--invite")))
        {
            Console.Error.WriteLine("usage : account add EMAIL PASSWORD PSEUDO (--club [--invite] | --app [--subscribed]) [--data DIR]");
            return 2;
        }
        string email = mots[2], type = club ? "club" : "app";
        var compte = Verrouille(l =>
        {
            if (l.Exists(c => c.Type == type && string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase))) return null;
            var nouveau = new Compte
            {
                Uid = (l.Select(c => int.Parse(c.Uid)).DefaultIfEmpty(1000).Max() + 1).ToString(),
                Email = email, MotDePasse = mots[3], Pseudo = mots[4], Type = type,
                InvitationActive = club && !options.Contains("--invite"),
                Abonne = appli && options.Contains("--subscribed"),
                Inscription = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            l.Add(nouveau);
            Ecrit(l);
            return nouveau;
        });
        if (compte == null)
        {
            Console.Error.WriteLine($"un compte {type} existe déjà pour {email}");
            return 1;
        }
        string etat = club ? (compte.InvitationActive ? "invitation activée" : "invitation non activée") : (compte.Abonne ? "abonné" : "non abonné");
        Console.WriteLine($"compte {type} ajouté : uid {compte.Uid}, {email}, pseudo {compte.Pseudo}, {etat}");
        return 0;
    }
}
