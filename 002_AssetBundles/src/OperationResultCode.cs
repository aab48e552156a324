/// <summary>
/// Outcome of the last backend operation, as App42Manager.GetApp42OperationCode reports it to
/// BackendOperationsManager.GetLastOperationCode. success is 0, the default. redSemaphore means
/// the backend refused the request for now; the API and INPUT codes are transport and request
/// errors; the LogIn and SignUp codes name the sign-in result per provider.
/// </summary>
public enum OperationResultCode
{
    success,
    redSemaphore,
    APIClientConnectionError,
    APIInternalServerError,
    APIProcessingError,
    APIServerConnectionError,
    APIUnknownError,
    AuthorizationFailed,
    BackendLogInGoogleAccountNotFoundResult,
    BackendLogInGoogleSuccessResult,
    BackendLogInUniversalAccountNotFoundResult,
    BackendLogInUniversalSuccessResult,
    ClientRequestFailed,
    ClientSettingsWereNotDefined,
    CouldNotDecipherToken,
    INPUT_NOT_DOUBLE,
    INPUT_NOT_INITIALIZED,
    INPUT_NOT_STRING,
    InvalidParameter,
    LogInAppleAccountNotFoundResult,
    LogInAppleSuccessResult,
    LogInFacebookAccountNotFoundResult,
    LogInFacebookSuccessResult,
    RequestWasInvalid,
    RequiredParameterWasMissing,
    SignUpFacebookSuccessResult,
    SignUpSteamSuccessResult,
    SignUpTokenSuccessResult,
    SignUpUniversalSuccessResult,
    UnexpectedServerError
}
