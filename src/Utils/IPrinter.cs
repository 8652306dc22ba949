namespace Utils
{
    /// <summary>
    /// Listener of a TextPrinter: told when a print, unprint or replacement has finished.
    /// </summary>
    public interface IPrinter
    {
        void OnPrintFinished();
    }
}
