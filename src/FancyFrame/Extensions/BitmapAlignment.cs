namespace ZENRAREN.FancyFrame.Extensions
{
    /// <summary>
    /// Alignement de l'image de fond d'un FancyFrame.
    /// </summary>
    public enum BitmapAlignment
    {
        Start,
        Center,
        End
    }
}
