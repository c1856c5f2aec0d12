namespace ZENRAREN.ViewModels
{
    /// <summary>
    /// Corps JSON des appels de connexion et d'inscription : {"email":..., "password":...}.
    /// </summary>
    public class LoginData
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
