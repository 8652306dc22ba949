/*
 * Fills a name label and an avatar image from SDKFacade when the object starts. Any exception is
 * swallowed, so a failure partway through leaves the later fields untouched.
 */
using _01_TelsaRen.Scripts.SDK;
using UnityEngine;
using UnityEngine.UI;

public class RequestSteeamData : MonoBehaviour
{
    public Text UserName;
    public Image UserAvatar;

    void Start()
    {
        try
        {
            UserName.text = SDKFacade.Instance.GetPlayerName();
            Texture2D texture = SDKFacade.Instance.RequestPlayerAvatar();
            // The sprite covers the whole texture, with a centre pivot and 100 pixels per unit.
            UserAvatar.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            UserAvatar.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            // A white tint shows the avatar without colour change.
            UserAvatar.color = Color.white;
        }
        catch (System.Exception)
        {

        }
    }
}
