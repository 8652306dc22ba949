namespace PlayerProfile
{
    /// <summary>
    /// Index of a skin colour in the profile editor's colour list; the colour buttons pass their index through it.
    /// </summary>
    public enum SkinColors
    {
    }
}
