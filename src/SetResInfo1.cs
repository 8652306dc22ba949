/*
 * Shows a resource's info graphic in IMG and leaves the sprite unchanged when the graphic is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetResInfo1 : MonoBehaviour
{
    public Image IMG;
    public Text Part1;
    public Text Part2;

    public void SetInfo(ResourcesInfoHolder value)
    {
        if (value.InfoGrafick != null) IMG.sprite = value.InfoGrafick;
    }
}
