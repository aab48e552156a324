/// <summary>
/// How an account signs in. none is 0, the default, and means no provider is pending. The number
/// is kept in Account.ShopRefreshCount after a sign-in: 1, 2, 4, 5 and 6 are the providers that
/// link an account (facebook, google, apple, steam, token for username and password), device (3)
/// does not. The backend receives the member name.
/// </summary>
public enum LoginProvider
{
    none,
    facebook,
    google,
    device,
    apple,
    steam,
    token,
    userpass,
    guest,
    account,
    universal,
    googlePlay,
    gameCenter
}
