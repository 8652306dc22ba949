namespace DummyAI
{
    /// <summary>
    /// The animator int parameter a dummy drives; the member name is the parameter name.
    /// </summary>
    public enum AnimType
    {
        ActivityInt,
        IdleInt,
        SitInt,
        TalkInt
    }
}
