// Stand-in for PlayFab's callback delivery (PlayFab): answers from the in-process service are queued and run on the player loop, from UnityEngine.EngineHost.Tick, as the service's replies are.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PlayFab
{
    internal static class PlayFabCallbacks
    {
        private static readonly Queue<Action> pending = new Queue<Action>();
        // Hooked anew on each post: EngineHost.Reset() clears Tick at the end of a run.
        internal static void Post(Action callback)
        {
            UnityEngine.EngineHost.Tick -= Run;
            UnityEngine.EngineHost.Tick += Run;
            pending.Enqueue(callback);
        }

        // Runs what was queued before this frame; anything a callback queues waits for the next.
        // A throwing callback is logged and the rest still run, as the SDK's dispatcher does.
        private static void Run()
        {
            int count = pending.Count;
            while (count-- > 0)
            {
                Action callback = pending.Dequeue();
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        // A stable 16-digit hex id made from the given text, in the shape of PlayFab's ids.
        internal static string MakeId(string seed)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                StringBuilder id = new StringBuilder(16);
                for (int i = 0; i < 8; i++)
                {
                    id.Append(hash[i].ToString("X2"));
                }
                return id.ToString();
            }
        }
    }
}
