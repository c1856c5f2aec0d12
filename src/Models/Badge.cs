/*
 * Describes a badge by its id, title, description, image path and unlocking condition; EstObtenu
 * decides whether an achieved condition satisfies a required one.
 */
using static ZENRAREN.Models.BadgeCondition;

namespace ZENRAREN.Models {
    public class Badge {
        public int id;
        public string titre;
        public string description;
        public string imageSource;
        public BadgeCondition declencheur;

        /// <summary>
        /// Sets only the id; the text fields and the condition stay null.
        /// </summary>
        public Badge(int _id) {
            id = _id;
        }

        public Badge() { }

        public Badge(int _id, string _titre, string _description, string _imageSource, BadgeCondition _declencheur) {
            id = _id;
            titre = _titre;
            description = _description;
            imageSource = _imageSource;
            declencheur = _declencheur;
        }


        /// <summary>
        /// Vérifie si un badge est obtenu
        /// </summary>
        /// <returns>True si valeur realisee >= requise, false sinon</returns>
        public bool EstObtenu(Badge badge, BadgeCondition conditionRealisee, BadgeCondition conditionRequise) {
            // Conditions of different types never match, whatever their values.
            if (conditionRealisee.type == conditionRequise.type) {
                if (conditionRealisee.valeur >= conditionRequise.valeur) {
                    // A required valeur2 of zero means no second criterion; otherwise it must
                    // match exactly, e.g. required (10, 3) passes with achieved (12, 3) but fails
                    // with (12, 4).
                    if (conditionRequise.valeur2 != 0) {
                        if (conditionRealisee.valeur2 == conditionRequise.valeur2) {
                            return true;
                        }
                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
