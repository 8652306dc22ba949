/*
 * Record of the loader's position and whether its scenes were loaded, written and read back by
 * OlympusLoader.
 */
using UnityEngine;

public class OlympusLoaderES2
{
    public Vector3 Position;
    public bool AllReadyLoaded;

    public OlympusLoaderES2()
    {
    }

    public OlympusLoaderES2(Vector3 transformPosition, bool allReadyLoaded)
    {
        this.Position = transformPosition;
        this.AllReadyLoaded = allReadyLoaded;
    }
}
