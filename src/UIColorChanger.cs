/*
 * A button helper: OnClickData holds a colour palette, OnClick and OnExit fire their events with
 * index 0, and each setter copies one palette entry into a single state colour of the Selectable
 * on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class OnClickData {
    public Color[] myColor;
}

[System.Serializable]
public class MyOnClickEvent : UnityEngine.Events.UnityEvent<int> {
}

public class UIColorChanger : MonoBehaviour {
    public OnClickData onClickData;

    public MyOnClickEvent myOnClickEvent;
    public MyOnClickEvent myOnExitEvent;


    public void OnClick() {
        myOnClickEvent.Invoke(0);
    }


    public void OnExit() {
        myOnExitEvent.Invoke(0);
    }

    public void setPressedColor(int index) {
        // ColorBlock is a struct, so it is read, changed and assigned back; editing it without the
        // assignment would leave the button unchanged. index must lie within myColor.
        ColorBlock cb = GetComponent<Selectable>().colors;
        cb.pressedColor = onClickData.myColor[index];
        GetComponent<Selectable>().colors = cb;
    }

    public void setHighlightedColor(int index) {
        ColorBlock cb = GetComponent<Selectable>().colors;
        cb.highlightedColor = onClickData.myColor[index];
        GetComponent<Selectable>().colors = cb;
    }

    public void setNormalColor(int index) {
        ColorBlock cb = GetComponent<Selectable>().colors;
        cb.normalColor = onClickData.myColor[index];
        GetComponent<Selectable>().colors = cb;
    }

    public void setDisabledColor(int index) {
        ColorBlock cb = GetComponent<Selectable>().colors;
        cb.disabledColor = onClickData.myColor[index];
        GetComponent<Selectable>().colors = cb;
    }
}
