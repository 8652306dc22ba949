/*
 * Singleton holding the placement grid setup: a list of grid footprint sizes, an origin position
 * and rotation, and a shift whose per-size remainders are kept in GridShiftsModulo. Awake gives
 * each size one entry, and RecalculateGridShiftModulo refreshes those entries after GridShift
 * changes.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Building
{
    public class GridController : MonoSingleton<GridController>
    {
        [SerializeField] List<Vector3> gridSizes = new()
        {
            new(3, .5f, 3),
            new(2, .5f, 2),
            new(1, .5f, 1)
        };

        [SerializeField] Vector3 originRotation;
        [SerializeField] Vector3 originPosition;
        Vector2Int gridShift;
        List<Vector2Int> gridShiftsModulo = new();

        public Vector2Int GridShift { get => gridShift; set => gridShift = value; }
        public List<Vector2Int> GridShiftsModulo { get => gridShiftsModulo; private set => gridShiftsModulo = value; }
        public Vector3 OriginRotation { get => originRotation; private set => originRotation = value; }
        public Vector3 OriginPosition { get => originPosition; private set => originPosition = value; }
        public List<Vector3> GridSizes { get => gridSizes; private set => gridSizes = value; }

        private void Awake()
        {
            // Must run before RecalculateGridShiftModulo, which indexes this list by grid size.
            for (int i = 0; i < gridSizes.Count; i++)
                gridShiftsModulo.Add(new Vector2Int());
        }

        public void RecalculateGridShiftModulo()
        {
            for (int i = 0; i < gridSizes.Count; i++)
            {
                // Only sizes that do not divide StandardCords.shift get a new remainder; the
                // others keep their old value. With size 3 and GridShift.x 7 the x entry becomes
                // 1; a negative shift gives a negative remainder, so -7 gives -1.
                if (StandardCords.shift % gridSizes[i].x != 0)
                    gridShiftsModulo[i] = new Vector2Int(gridShift.x % (int)gridSizes[i].x, gridShiftsModulo[i].y);
                if (StandardCords.shift % gridSizes[i].z != 0)
                    gridShiftsModulo[i] = new Vector2Int(gridShiftsModulo[i].x, gridShift.y % (int)gridSizes[i].z);
            }
        }
    }
}
