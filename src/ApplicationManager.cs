/*
 * Exposes Application.Quit through a public method on this component.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}
