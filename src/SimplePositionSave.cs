using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Saves and restores the pose of one scene object under its own key. The position is stored in
/// standard coordinates, so it stays right when the world origin moves. Objects are found by the
/// key too, e.g. to hide one during a tutorial.
/// </summary>
public class SimplePositionSave : MonoBehaviour
{
    [SerializeField] private string key;

    public string Key => key;

    private string PositionTag => "EnviroData?tag=SimplePosition " + key;
    private string RotationTag => "EnviroData?tag=SimpleRotation " + key;

    private void Start()
    {
        DataManager.OnSaveData += SaveGame;
        DataManager.OnLoadData += LoadGame;
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= SaveGame;
        DataManager.OnLoadData -= LoadGame;
    }

    private void SaveGame()
    {
        ES2.Save(new UltimateSurvival.CordsES2(StandardCords.GetCordsPosition(transform.position)), PositionTag);
        ES2.Save(transform.rotation, RotationTag);
    }

    /// <summary>
    /// A save without this key leaves the object where the scene put it.
    /// </summary>
    private void LoadGame()
    {
        if (ES2.Exists(PositionTag))
            transform.position = StandardCords.GetRelativePosition(ES2.Load<UltimateSurvival.CordsES2>(PositionTag));
        if (ES2.Exists(RotationTag))
            transform.rotation = ES2.Load<Quaternion>(RotationTag);
    }
}
