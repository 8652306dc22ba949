// Stand-in for Epic Online Services' Connect interface (Epic.OnlineServices.Connect): no Epic client, so login and user creation answer NoConnection on the next Tick.
namespace Epic.OnlineServices.Connect
{
    public struct Credentials
    {
        public Utf8String Token { get; set; }
        public ExternalCredentialType Type { get; set; }
    }

    public struct LoginOptions
    {
        public Credentials Credentials { get; set; }
    }

    public struct LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public delegate void OnLoginCallback(ref LoginCallbackInfo data);

    public struct CreateUserOptions
    {
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public struct CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public delegate void OnCreateUserCallback(ref CreateUserCallbackInfo data);

    public struct CopyIdTokenOptions
    {
        public ProductUserId LocalUserId { get; set; }
    }

    public sealed class ConnectInterface
    {
        private readonly CallbackQueue callbacks;

        internal ConnectInterface(CallbackQueue callbacks)
        {
            this.callbacks = callbacks;
        }

        public void Login(ref LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            // The token and credential type in options are not read, and the answer carries no
            // LocalUserId or ContinuanceToken; the real SDK sends the credentials to Epic's
            // services.
            LoginCallbackInfo info = new LoginCallbackInfo { ResultCode = Result.NoConnection, ClientData = clientData };
            callbacks.Post(() => completionDelegate?.Invoke(ref info));
        }

        public void CreateUser(ref CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            CreateUserCallbackInfo info = new CreateUserCallbackInfo { ResultCode = Result.NoConnection, ClientData = clientData };
            callbacks.Post(() => completionDelegate?.Invoke(ref info));
        }
    }
}
