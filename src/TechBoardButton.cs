/*
 * Binds a TechBoard asset to a button: the translated title is written to the label and also used
 * as the GameObject's name.
 */
using TMPro;
using UnityEngine;

public class TechBoardButton : MonoBehaviour
{
    [SerializeField]
    TechBoard techBoardRoot;
    public TechBoard TechBoardRoot { get { return techBoardRoot; } }

    [Header("Button references")]
    [SerializeField]
    TextMeshProUGUI titleText;

    public void SetTechBoard(TechBoard techBoard)
    {
        techBoardRoot = techBoard;
        SetTitleInfo();
    }

    public void SetTitleInfo()
    {
        titleText.text = Language.Get(techBoardRoot.BoardTitle);
        transform.name = titleText.text;
    }
}
