// Stand-in for Epic Online Services' core types (Epic.OnlineServices): result codes, UTF-8 strings and id handles; there is no Epic client behind any of them.
using System;

namespace Epic.OnlineServices
{
    public enum Result
    {
        Success,
        NoConnection,
        InvalidUser,
        NotFound,
        AlreadyConfigured,
        OperationWillRetry,
    }

    public static class Common
    {
        // Every result is final except one that the SDK will retry by itself.
        public static bool IsOperationComplete(Result result)
        {
            return result != Result.OperationWillRetry;
        }
    }

    public sealed class Utf8String
    {
        private readonly string value;

        public Utf8String(string value)
        {
            this.value = value;
        }

        public static implicit operator Utf8String(string value)
        {
            return value == null ? null : new Utf8String(value);
        }

        public static implicit operator string(Utf8String value)
        {
            return value?.value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class Handle
    {
        public IntPtr InnerHandle { get; set; }

        public Handle()
        {
        }

        public Handle(IntPtr innerHandle)
        {
            InnerHandle = innerHandle;
        }
    }

    public sealed class EpicAccountId : Handle
    {
    }

    public sealed class ProductUserId : Handle
    {
    }

    public sealed class ContinuanceToken : Handle
    {
    }

    public enum ExternalCredentialType
    {
        Epic,
    }

    // Callbacks wait here until the platform's Tick runs them, as the SDK does.
    internal sealed class CallbackQueue
    {
        private readonly System.Collections.Generic.Queue<Action> pending = new System.Collections.Generic.Queue<Action>();

        internal void Post(Action callback)
        {
            pending.Enqueue(callback);
        }

        internal void Run()
        {
            int count = pending.Count;
            while (count-- > 0)
            {
                pending.Dequeue()();
            }
        }
    }
}
