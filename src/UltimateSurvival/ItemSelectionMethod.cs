namespace UltimateSurvival
{
    /// <summary>How a sound is picked from a list: at random, at random but never the last one twice, or in order.</summary>
    public enum ItemSelectionMethod
    {
        Randomly,
        RandomlyButExcludeLast,
        InSequence
    }
}
