namespace EvnoTor.Routes.Mobile.WebServiceClient.Models
{
    /// <summary>
    /// Sign-in request and reply: the credentials go out, the user's id, name and token come back.
    /// </summary>
    public class LoginUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
    }
}
