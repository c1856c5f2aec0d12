/*
 * Holds one condition as a ConditionType plus up to two integer values; the constructor sets all
 * three, and valeur2 is zero when the caller omits it.
 */
using Newtonsoft.Json;
using ZENRAREN.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRAREN.Models
{
    public class BadgeCondition
    {
        public ConditionType type { get; set; }
        public int valeur { get; set; }
        public int valeur2 { get; set; }

        public BadgeCondition(ConditionType _type, int _valeur, int _valeur2 = 0)
        {
            type = _type;
            valeur = _valeur;
            valeur2 = _valeur2;
        }
    }
}
