// Stand-in for the sign-in service (not the service itself): it accepts any non-empty login with a
// non-empty password, under that login as the user's name, and refuses anything else.
namespace SignIn
{
    public static class SignInService
    {
        /// <summary>Signs a user in; true with the user's name when the credentials are accepted.</summary>
        public static bool TrySignIn(string login, string password, out string userName)
        {
            var accepted = !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password);
            userName = accepted ? login : null;
            return accepted;
        }
    }
}
