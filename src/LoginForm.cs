/// <summary>
/// Plain holder for an email and password pair, both strings.
/// </summary>
internal class LoginForm
{
    public string email;
    public string password;
}
