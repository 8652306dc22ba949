/*
 * Opens the serialized url with Application.OpenURL whenever OpenURL is called.
 */
using UnityEngine;



public class OpenLink: MonoBehaviour
{
    [SerializeField]
    private string url;
    
    
    public void OpenURL()
    {
        Application.OpenURL(url);
    }
}
