using UnityEngine;

/// <summary>
/// World coordinates that survive world shifting. The scene is kept near the origin: every
/// <see cref="shift"/> units the player travels, the world is moved back by one cell and
/// currentX/currentY (the cell the scene's origin stands for) change by one. A relative position
/// is where a thing is in the scene now; an absolute one adds the current cell times shift.
/// Cords hold the absolute cell a point lies in (cells are centred on multiples of shift) and the
/// point's offset from that cell's centre, so they name the same place whatever the current cell.
/// </summary>
public static class StandardCords
{
    /// <summary>The size of one cell, in world units.</summary>
    public static int shift = 1000;

    /// <summary>The cell the scene's origin stands for now.</summary>
    public static int currentX;
    public static int currentY;

    private const string SAVE_X_KEY = "GameData?tag=StandardCordsCurrentX";
    private const string SAVE_Y_KEY = "GameData?tag=StandardCordsCurrentY";

    /// <summary>
    /// A point as a cell and an offset from the cell's centre.
    /// </summary>
    public struct Cords
    {
        public int x;
        public int y;
        public Vector3 position;

        public Cords(int x, int y, Vector3 position)
        {
            this.x = x;
            this.y = y;
            this.position = position;
        }

        public Cords(CordsES2 cords)
        {
            x = cords.X;
            y = cords.Y;
            position = cords.position;
        }

        public Cords(UltimateSurvival.CordsES2 cords)
        {
            x = cords.X;
            y = cords.Y;
            position = cords.position;
        }

        /// <summary>
        /// "x_y_px_py_pz", numbers in the current culture (callers that need a key independent of
        /// the locale switch to the invariant culture first).
        /// </summary>
        public string GetSaveString()
        {
            return string.Format("{0}_{1}_{2}_{3}_{4}", x, y, position.x, position.y, position.z);
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}] {2}", x, y, position);
        }
    }

    /// <summary>
    /// The cords of a point given in the scene's (relative) frame. With rounded, the offset is
    /// rounded to hundredths so that float noise does not change saved keys and positions.
    /// Example: shift 1000, current cell (1, 0), relative (600, 5, -20) is absolute (1600, 5, -20),
    /// which is cell (2, 0) with offset (-400, 5, -20).
    /// </summary>
    public static Cords GetCordsPosition(Vector3 relativePosition, bool rounded = true)
    {
        Vector3 absolute = GetAbsolutePosition(relativePosition, false);
        int cellX = Mathf.FloorToInt((absolute.x + shift * 0.5f) / shift);
        int cellY = Mathf.FloorToInt((absolute.z + shift * 0.5f) / shift);
        Vector3 offset = new Vector3(absolute.x - cellX * shift, absolute.y, absolute.z - cellY * shift);
        if (rounded)
            offset = new Vector3(Round(offset.x), Round(offset.y), Round(offset.z));
        return new Cords(cellX, cellY, offset);
    }

    public static Cords GetCordsPosition(CordsES2 cords)
    {
        return new Cords(cords);
    }

    public static Cords GetCordsPosition(UltimateSurvival.CordsES2 cords)
    {
        return new Cords(cords);
    }

    /// <summary>Where the cords' point is in the scene now.</summary>
    public static Vector3 GetRelativePosition(Cords cords)
    {
        return new Vector3(
            cords.position.x + (cords.x - currentX) * (float)shift,
            cords.position.y,
            cords.position.z + (cords.y - currentY) * (float)shift);
    }

    public static Vector3 GetRelativePosition(CordsES2 cords)
    {
        return GetRelativePosition(new Cords(cords));
    }

    public static Vector3 GetRelativePosition(UltimateSurvival.CordsES2 cords)
    {
        return GetRelativePosition(new Cords(cords));
    }

    /// <summary>
    /// The unshifted world position of a scene position; rounded to hundredths when asked.
    /// </summary>
    public static Vector3 GetAbsolutePosition(Vector3 relativePosition, bool rounded = true)
    {
        Vector3 absolute = new Vector3(
            relativePosition.x + currentX * (float)shift,
            relativePosition.y,
            relativePosition.z + currentY * (float)shift);
        if (rounded)
            absolute = new Vector3(Round(absolute.x), Round(absolute.y), Round(absolute.z));
        return absolute;
    }

    /// <summary>A save key part naming the place of a scene position, the same after any shift.</summary>
    public static string GetSaveString(CordsES2 cords) => new Cords(cords).GetSaveString();

    public static string GetSaveString(Vector3 relativePosition, bool rounded = true)
    {
        return GetCordsPosition(relativePosition, rounded).GetSaveString();
    }

    public static string GetDebugString(Vector3 relativePosition)
    {
        return string.Format("current [{0}, {1}], cords {2}", currentX, currentY, GetCordsPosition(relativePosition, false));
    }

    /// <summary>Saves the current cell with the game data.</summary>
    public static void SaveCords()
    {
        ES2.Save(currentX, SAVE_X_KEY);
        ES2.Save(currentY, SAVE_Y_KEY);
    }

    /// <summary>Restores the saved cell; a save without one starts at cell (0, 0).</summary>
    public static void LoadCords()
    {
        currentX = ES2.Exists(SAVE_X_KEY) ? ES2.Load<int>(SAVE_X_KEY) : 0;
        currentY = ES2.Exists(SAVE_Y_KEY) ? ES2.Load<int>(SAVE_Y_KEY) : 0;
    }

    private static float Round(float value)
    {
        return Mathf.Round(value * 100f) / 100f;
    }
}
