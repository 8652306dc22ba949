namespace Utils.KeyBlocker
{
    /// <summary>
    /// Keeps the names of input actions that are blocked for now.
    /// </summary>
    public interface IKeyBlocker
    {
        void AddBlockedKey(BlockedKey blockedKey);
        bool IsKeyBlocked(string keyName);
        void RemoveBlockedKey(BlockedKey blockedKey);
        void RemoveBlockedKey(string keyName);
    }
}
