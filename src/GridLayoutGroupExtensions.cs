using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads how a grid layout has placed its children: the columns are the active children on the first child's row,
/// the rows the active children divided by that (rounded up). An empty grid gives 0 and 0.
/// </summary>
public static class GridLayoutGroupExtensions
{
    public static void GetColumnAndRow(this GridLayoutGroup grid, out int column, out int row)
    {
        column = 0;
        row = 0;
        int count = 0;
        float firstRowY = 0f;
        Transform parent = grid.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            if (count == 0)
                firstRowY = child.localPosition.y;
            if (Mathf.Approximately(child.localPosition.y, firstRowY))
                column++;
            count++;
        }
        if (column > 0)
            row = (count + column - 1) / column;
    }
}
