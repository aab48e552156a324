/*
 * The public RSA keys (.NET key XML) under which BackendOperationsManager encrypts the private
 * parts of its requests ("spld" and similar fields), one entry per request group. The backend's
 * own keys are not part of this build: every entry holds the public half of one key pair made for
 * it, whose private half the App42 server stand-in holds to read those fields.
 */

public static class StringTable
{
    const string BackendPublicKey = "<RSAKeyValue><Modulus>2ybiruBjXcyJznVkhsnOw/I/0cLm1UWs1WNo8DLz1fPWdeMSbDLsDEl3LAbdIgxjxbA3SF/rGKvMO3urfsNa5dG946n30rBjwrfeyu49B2sR+L+ABZVVnqmSPtsdtrUpypelZ/5schzH3598ywONk3UrBKqEhiCWbOpO2NNg1lmSfcWt+0zlO3R+eGFbOHMCc5lyFFaDl+l/sZvmogxPXZVOfZGq7aUBanOVo8Gp5gkwqNdjpKabeu1VhBKelxgiYekrhiw2V6uG0q3fGG1ZWMM5u7+BiVqlaultf3Ux1bmZvHOAce7lRDD/qIfaz9Tl3uJv7xyvE9EuYxSWg6eexw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

    public static string ApplicationTitle => BackendPublicKey;
    public static string CancelLabel => BackendPublicKey;
    public static string CloseLabel => BackendPublicKey;
    public static string ConfirmPrompt => BackendPublicKey;
    public static string CopyrightNotice => BackendPublicKey;
    public static string CurrencySymbol => BackendPublicKey;
    public static string DateFormat => BackendPublicKey;
    public static string DecimalSeparator => BackendPublicKey;
    public static string DefaultFolder => BackendPublicKey;
    public static string EmptyListText => BackendPublicKey;
    public static string ErrorMessage => BackendPublicKey;
    public static string HelpLink => BackendPublicKey;
    public static string InfoMessage => BackendPublicKey;
    public static string NoneText => BackendPublicKey;
    public static string OpenLabel => BackendPublicKey;
    public static string SaveLabel => BackendPublicKey;
    public static string StatusBusy => BackendPublicKey;
    public static string StatusDone => BackendPublicKey;
    public static string StatusFailed => BackendPublicKey;
    public static string StatusReady => BackendPublicKey;
    public static string SupportEmail => BackendPublicKey;
    public static string ThousandsSeparator => BackendPublicKey;
    public static string TimeFormat => BackendPublicKey;
    public static string VersionLabel => BackendPublicKey;
    public static string WarningMessage => BackendPublicKey;
}
