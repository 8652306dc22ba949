/*
 * ShowTutorialinTablet takes an index, but its body is empty, so calling it has no effect.
 */
using UltimateSurvival.Assemblies;
using UnityEngine;
using UnityEngine.UI;

public class TutorialsInPipboy : MonoBehaviour
{
    public void ShowTutorialinTablet(int index)
    {
    }
}
