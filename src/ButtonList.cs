/*
 * Holds the Text reference that spawned list buttons use for their label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonList : MonoBehaviour
{
    [SerializeField]
    private Text myText;

    public void setText(string textString)
    {
        myText.text = textString;
    }
}
