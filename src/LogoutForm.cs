/// <summary>
/// Plain holder carrying a single user ID string.
/// </summary>
internal class LogoutForm
{
    public string userid;
}
