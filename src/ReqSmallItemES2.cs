using System;

/// <summary>
/// Required SmallItems classs.
/// SmallItem ID and quantity.
/// </summary>
[Serializable]
public class ReqSmallItemES2 : IEquatable<ReqSmallItemES2> {
    /// <summary>
    /// SmallItem ID and quantity.
    /// </summary>
    public int id;
    public int amount;

    /// <summary>
    /// Two entries are equal only when both id and amount match, and a null other is never equal.
    /// </summary>
    public bool Equals(ReqSmallItemES2 other) {
        return other != null && id == other.id && amount == other.amount;
    }
}
