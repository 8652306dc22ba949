namespace Statistics
{
    /// <summary>
    /// A statistics section: Init makes its empty counters, Save writes them to one string and
    /// Load reads that string back.
    /// </summary>
    public interface ISaveLoad
    {
        void Init();
        string Save();
        void Load(string load);
    }
}
