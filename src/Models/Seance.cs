/*
 * Seance is a session record whose Categorie and Coach hold Ids that Donnees resolves;
 * Donnees.SeancesCategorie filters on Categorie. SeanceData is a separate record carrying user
 * fields, one stream string per named resolution plus streamHls, and an error flag.
 */
using System;

namespace ZENRAREN.Models
{
    public class Seance
    {
        public int Id { get; set; }
        public string Numero { get; set; }
        public string Nom { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Matched by Donnees.SeancesCategorie, and so counted by NbSeancesCategorie.
        /// </summary>
        public int Categorie { get; set; }
        public string Image { get; set; }
        public int Niveau { get; set; }
        /// <summary>
        /// Coach Id, resolved through Donnees.Coach, which returns null when no Coach has it.
        /// </summary>
        public int Coach { get; set; }
        public int Duree { get; set; }
        public int Calories { get; set; }
        public int[] Materiel { get; set; }
        public string Descriptif { get; set; }
        public int Cardio { get; set; }
        public int Renfo { get; set; }
        public int Coordination { get; set; }
        public int Mobilite { get; set; }
        public int Bras { get; set; }
        public int Jambes { get; set; }
        public int Torse { get; set; }
        public int Abdos { get; set; }
        public int Dos { get; set; }
        public int Epaules { get; set; }
        public int Fessiers { get; set; }
        public string Video { get; set; }
        public string Hls { get; set; }
        public int Complementaire1 { get; set; }
        public int Complementaire2 { get; set; }
        public int Complementaire3 { get; set; }
        public int[] Tags { get; set; }
    }
    
    public class SeanceData
    {
        public int vid { get; set; }
        public int user_id { get; set; }
        public string user_email { get; set; }
        public string user_type { get; set; }
        public string stream360 { get; set; }
        public string stream480 { get; set; }
        public string stream720 { get; set; }
        public string stream1080 { get; set; }
        public string streamHls { get; set; }
        /// <summary>
        /// Stays false unless something sets it.
        /// </summary>
        public bool error { get; set; }
    }
}
