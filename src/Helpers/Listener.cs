/*
 * Null-safe helpers for a field passed by ref. Create builds an instance only when the field is
 * null. Dispose disposes any instance and then resets the field.
 */
using System;

/// <summary>
/// Listener
/// </summary>
namespace Helpers
{
    public static class Listener
    {
        public static void Create<T>(ref T listener) where T : new()
        {
            if (listener == null)
            {
                listener = new T();
            }
        }

        public static void Dispose<T>(ref T listener) where T : IDisposable
        {
            if (listener != null)
            {
                listener.Dispose();
            }
            listener = default(T);
        }

    }
}
