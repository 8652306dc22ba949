/*
 * Holds one audio clip, a flag for whether it is in a playlist, and the button, image and
 * TextMeshPro label that SetButtonText writes to.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AudioButtonTemplate : MonoBehaviour
{
    UnityEngine.AudioClip clip;
    public UnityEngine.AudioClip Clip { get => clip; set => clip = value; }

    bool inPlaylist;
    public bool InPlaylist { get => inPlaylist; set => inPlaylist = value; }

    public UnityEngine.UI.Button button;
    public UnityEngine.UI.Image image;
    [SerializeField] TextMeshProUGUI buttonText;

    public void SetButtonText(string text)
    {
        buttonText.text = text;
    }
}
