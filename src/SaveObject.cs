using System;

/// <summary>
/// Base of the plain data snapshots that are written to and read from the save (the *ES2 classes).
/// </summary>
[Serializable]
public class SaveObject
{
}
