using Evlemex.OccupyMars;
using UltimateSurvival;
using UnityEngine;

/// <summary>
/// Attached to the end tutorial button; every action unloads the current tutorial.
/// </summary>
public class TutorialEnding : MonoBehaviour
{
    [SerializeField] private SceneSet tutorialSceneToReload = SceneSet.TuTBasicMovement;
    [SerializeField] private SceneSet nextTutorialSceneToLoad = SceneSet.TuTBasicMovement;
    /// <summary>
    /// Reload and next both only unload the current tutorial, so they act the same.
    /// </summary>
    public void ReloadTutorial()
    {
        Return();
    }
    
    public void LoadNextTutorial()
    {
        Return();
    }
    
    public void Return()
    {
        MonoSingleton<LoadTutorials>.Instance.UnloadTutorial();
    }
}
