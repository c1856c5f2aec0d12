namespace ZENRAREN.Interfaces
{
    /// <summary>
    /// Barre d'état, implémentée par la plateforme (DependencyService).
    /// </summary>
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
