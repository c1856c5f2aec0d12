/*
 * Holds each content table as an array and answers lookups over them by a linear scan. Single-item
 * lookups use Array.Find, so they return null when no entry has the id and the first match when
 * Ids repeat. List lookups use Array.FindAll and return an empty array when nothing matches. Each
 * table must be assigned before its lookup runs, because Array.Find and Array.FindAll throw
 * ArgumentNullException on a null array.
 */
using System;
using System.Linq;

namespace ZENRAREN.Models
{
    public class Donnees
    {
        // Data pointer

        public Models.Accessoire[]          accessoire      { get; set; }
        public Models.CategorieRecette[]    categorieRecette { get; set; }
        public Models.CategorieSeance[]     categorieSeance { get; set; }
        public Models.TypeSeance[]          typeSeance { get; set; }
        public Models.Coach[]                   coach { get; set; }
        public Models.Tag[]                     tag { get; set; }
        public Models.Ingredient[]              ingredient { get; set; }
        public Models.Recette[]                 recette { get; set; }
        public Models.Seance[]                  seance { get; set; }
        public Models.Programme[]               programme { get; set; }
        public Models.Jour[]                    jour { get; set; }

        // DATA INFOS SEARCH FUNCTIONS

        public Models.Accessoire Accessoire(int id)
        {
            return Array.Find(accessoire, x => x.Id == id);
        }

        public Models.CategorieRecette CategorieRecette(int id)
        {
            return Array.Find(categorieRecette, x => x.Id == id);
        }

        public Models.CategorieSeance CategorieSeance(int id)
        {
            return Array.Find(categorieSeance, x => x.Id == id);
        }

        public Models.CategorieSeance[] CategoriesSeanceType(int id)
        {
            return Array.FindAll(categorieSeance, x => x.Type == id);
        }

        public Models.TypeSeance TypeSeance(int id)
        {
            return Array.Find(typeSeance, x => x.Id == id);
        }

        public Models.Seance[] SeancesCategorie(int id)
        {
            return Array.FindAll(seance, x => x.Categorie == id);
        }

        public Models.Recette[] RecettesCategorie(int id)
        {
            // Categorie is an array, so a recipe shows up under every category Id it lists;
            // recipes flagged Complement are left out even when their Categorie matches.
            return Array.FindAll(recette, x => x.Categorie.Contains(id) && x.Complement == false);
        }

        public Models.Recette[] RecettesTheme(int id)
        {
            // Icones is indexed directly by id, so id must be below the Icones length of every
            // recipe or IndexOutOfRangeException is thrown; a true flag marks the recipe as part
            // of that theme.
            return Array.FindAll(recette, x => x.Icones[id] == true);
        }

        public int NbSeancesCategorie(int id)
        {
            // Each count builds the filtered array again and takes its Length, so every call is a
            // full scan.
            return SeancesCategorie(id).Length;
        }

        public int NbRecettesCategorie(int id)
        {
            return RecettesCategorie(id).Length;
        }

        public int NbRecettesTheme(int id)
        {
            return RecettesTheme(id).Length;
        }

        public Models.Coach Coach(int id)
        {
            return Array.Find(coach, x => x.Id == id);
        }

        public Models.Tag Tag(int id)
        {
            return Array.Find(tag, x => x.Id == id);
        }

        public Models.Ingredient Ingredient(int id)
        {
            return Array.Find(ingredient, x => x.Id == id);
        }

        public Models.Recette Recette(int id)
        {
            return Array.Find(recette, x => x.Id == id);
        }

        public Models.Seance Seance(int id)
        {
            return Array.Find(seance, x => x.Id == id);
        }

        public Models.Programme Programme(int id)
        {
            return Array.Find(programme, x => x.Id == id);
        }

        public Models.Jour Jour(int id)
        {
            return Array.Find(jour, x => x.Id == id);
        }
    }
}
