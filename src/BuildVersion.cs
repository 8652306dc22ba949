/*
 * Writes Application.version into this object's TextMeshPro label on Awake.
 */
using TMPro;
using UnityEngine;

public class BuildVersion : MonoBehaviour
{
    void Awake()
    {
        GetComponent<TextMeshProUGUI>().text = Application.version;
    }
}
