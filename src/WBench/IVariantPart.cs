namespace WBench
{
    /// <summary>
    /// The board variant a part belongs to: told when one of its parts is repaired or moved back
    /// into place.
    /// </summary>
    public interface IVariantPart
    {
        void OnPartRepairFinished(BasePart part);
        void OnPartRelocationFinished(VariantPart part);
    }
}
