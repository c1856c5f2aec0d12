namespace ZENRAREN.Models
{
    /// <summary>
    /// L'utilisateur connecté. Id préfixe ses données dans Utils.GetData / SetData.
    /// </summary>
    public class Utilisateur
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Pseudo { get; set; }
        public string Statut { get; set; }
        public string Image { get; set; }
        public long Inscription { get; set; }
        public int Taille { get; set; }
        public float Poids { get; set; }
    }
}
