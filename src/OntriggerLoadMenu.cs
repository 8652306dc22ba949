using UnityEngine;
using UnityEngine.SceneManagement;

using UltimateSurvival;

/// <summary>
/// When a collider tagged "Player" enters this trigger, it turns on the splash screen and loads the
/// menu scene set.
/// </summary>
public class OntriggerLoadMenu : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            DataManager.Instance.ActiveSplashscreen(true);
            DataManager.Instance.LoadScenSet(SceneSet.Menu);
        }
    }
}
