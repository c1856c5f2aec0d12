namespace ZENRAREN.Controls
{
    public static class ConstantesCommunes
    {
        /// <summary>
        /// Largeur de la colonne de gauche des vues paysage, celle d'un écran de téléphone.
        /// </summary>
        public static double WidthPortableWeb = 400;
    }
}
