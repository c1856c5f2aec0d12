namespace ZENRAREN.Interfaces
{
    /// <summary>
    /// Orientation de l'écran, implémentée par la plateforme (DependencyService).
    /// </summary>
    public interface IRotate
    {
        void SetOrientationLandscape();
        void SetOrientationPortrait();
    }
}
