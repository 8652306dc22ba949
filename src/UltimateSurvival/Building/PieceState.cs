namespace UltimateSurvival.Building
{
    /// <summary>Stage of a building piece: shown as a preview, planned, placed (under construction) or built.</summary>
    public enum PieceState
    {
        Preview,
        Planned,
        Placed,
        Builded
    }
}
