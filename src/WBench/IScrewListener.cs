namespace WBench
{
    /// <summary>
    /// Owner of a case's screws: counts them out and back in.
    /// </summary>
    public interface IScrewListener
    {
        void OnScrewUnscrewed();
        void OnScrewScrewed();
    }
}
