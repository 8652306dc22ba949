// Stand-in for Epic Online Services' Auth interface (Epic.OnlineServices.Auth): no Epic client, so every login answers NoConnection on the next Tick and no token is copied.
namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType
    {
        Password,
        ExchangeCode,
        PersistentAuth,
        DeviceCode,
        Developer,
        RefreshToken,
        AccountPortal,
        ExternalAuth,
    }

    public struct Credentials
    {
        public LoginCredentialType Type { get; set; }
        public Utf8String Id { get; set; }
        public Utf8String Token { get; set; }
    }

    public struct LoginOptions
    {
        public Credentials Credentials { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public delegate void OnLoginCallback(ref LoginCallbackInfo data);

    public struct IdToken
    {
        public EpicAccountId AccountId { get; set; }
    }

    public struct CopyIdTokenOptions
    {
        public EpicAccountId AccountId { get; set; }
    }

    public struct Token
    {
        public Utf8String AccessToken { get; set; }
        public EpicAccountId AccountId { get; set; }
    }

    public struct CopyUserAuthTokenOptions
    {
    }

    public sealed class AuthInterface
    {
        private readonly CallbackQueue callbacks;

        internal AuthInterface(CallbackQueue callbacks)
        {
            this.callbacks = callbacks;
        }

        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            // The credentials in options are not read and LocalUserId stays default; the real SDK
            // sends them to Epic's account services and the callback carries their outcome.
            LoginCallbackInfo info = new LoginCallbackInfo { ResultCode = Result.NoConnection, ClientData = clientData };
            callbacks.Post(() => completionDelegate?.Invoke(ref info));
        }

        public Result CopyIdToken(ref CopyIdTokenOptions options, out IdToken? outIdToken)
        {
            outIdToken = null;
            return Result.NotFound;
        }

        public Result CopyUserAuthToken(ref CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token? outUserAuthToken)
        {
            outUserAuthToken = null;
            return Result.NotFound;
        }
    }
}
