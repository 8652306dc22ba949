namespace Evlemex.OpenCoop.Enums
{
    /// <summary>
    /// The kind of process a binding is made for. A player's process (not batch mode) may still
    /// become host or client when its menu installs, so Host and Client bindings are made there;
    /// Server bindings are made in a batch-mode (dedicated server) process.
    /// </summary>
    public enum Mode
    {
        Host,
        Client,
        Server
    }
}
