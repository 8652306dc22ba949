/*
 * Shows a prompt with a message, an optional key icon and a second text line through static
 * references captured in Start, so Display works only after an instance has started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplayKeyInformation : MonoBehaviour
{
    public static List<Sprite> KeysSprites = new List<Sprite>();
    private static Text Holder;
    private static Image img;

    private static Text Holder2;
    // Start is called before the first frame update
    void Start()
    {
        // Every sprite under a Resources folder named Keys is appended; Display matches them by
        // name.
        Object[] Obj = Resources.LoadAll("Keys", typeof(Sprite));
        for (int i = 0; i < Obj.Length; ++i)
        {
            KeysSprites.Add(Obj[i] as Sprite);
        }

        Holder = GetComponent<Text>();
        Holder2 = transform.GetChild(0).GetComponent<Text>();

        img = GetComponentInChildren<Image>();
    }

    public static void Display(string msg, KeyCode _key = KeyCode.None, string msgcdn = "")
    {
        Debug.Log(_key.ToString());
        Holder.text = msg;
        if (_key != KeyCode.None)
        {
            img.color = new Color(1f, 1f, 1f, 1f);
            // Falls back to the first sprite when no name matches, so at least one must be loaded;
            // KeyCode.E matches a sprite named "E".
            img.sprite = KeysSprites[0];
            for (int i = 0; i < KeysSprites.Count; ++i)
            {
                if (KeysSprites[i].name == _key.ToString())
                {
                    img.sprite = KeysSprites[i];
                    break;
                }
            }

        }
        else
        {
            // Alpha 0 hides the icon while the Image stays enabled.
            img.color = new Color(1f, 1f, 1f, 0f);
        }
        Holder2.text = msgcdn;
    }
}
