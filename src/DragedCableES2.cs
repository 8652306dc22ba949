/*
 * Plain serializable record of a dragged cable's saved state: node and holder counts, a removal
 * flag, and the last accepted endpoint positions, cable length and node count.
 */
using UnityEngine;

[System.Serializable]
public class DragedCableES2
{
    public int numberOfMissingNodes;
    public int holderToRemove;
    public bool shouldRemove;
    /// <summary>
    /// The parameterless constructor leaves two empty slots; the other constructor replaces the
    /// array with one sized to its input.
    /// </summary>
    public CordsES2[] lastCorrectPosition = new CordsES2[2];
    public int lastCorrectNumberNodes;
    public float lastCorrectCableLength;

    public DragedCableES2()
    {
    }

    public DragedCableES2(int numberOfMissingNodes, int holderToRemove, bool shouldRemove, Vector3[] lastCorrectPosition, int lastCorrectNumberNodes, float lastCorrectCableLength)
    {
        this.numberOfMissingNodes = numberOfMissingNodes;
        this.holderToRemove = holderToRemove;
        this.shouldRemove = shouldRemove;
        this.lastCorrectNumberNodes = lastCorrectNumberNodes;
        this.lastCorrectCableLength = lastCorrectCableLength;
        this.lastCorrectPosition = new CordsES2[lastCorrectPosition.Length];
        // Each Vector3 is converted through StandardCords into a CordsES2, in the same order as
        // the input.
        for (int i = 0; i < lastCorrectPosition.Length; i++)
        {
            this.lastCorrectPosition[i] = new CordsES2(StandardCords.GetCordsPosition(lastCorrectPosition[i]));
        }
    }
}
