using UltimateSurvival;

/// <summary>
/// Plain data holder. The constructor stores the arrays by reference, not copies.
/// Fields are stored without names, so Write and Read must keep one order.
/// </summary>
[System.Serializable]
public class CentrifugeES2
{
    public bool isProducing;
    public float[] progresses;
    public int[] slotsProducing;

    public CentrifugeES2()
    {

    }

    public CentrifugeES2(bool isProducing, float[] progresses, int[] slotsProducing)
    {
        this.isProducing = isProducing;
        this.progresses = progresses;
        this.slotsProducing = slotsProducing;
    }
}
