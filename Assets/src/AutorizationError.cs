/// <summary>
/// Lists authorization outcomes: bad login or password, none, connection trouble, another session.
/// </summary>
public enum AutorizationError
{
    LoginAndPass,
    None,
    ConnectionTrouble,
    OtherSession
}
