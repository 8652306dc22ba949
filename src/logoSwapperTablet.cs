/*
 * Shows the player's patch texture from the actor profile avatar data on a RawImage at Start;
 * SwapLogo can be called again to reapply it.
 */
using UnityEngine;
using PlayerProfile;
using UnityEngine.UI;

public class logoSwapperTablet : MonoBehaviour
{
    [SerializeField] ActorProfileUpdater actorUpdater;
    [SerializeField] RawImage logoTabletImage;

    private void Start()
    {
        SwapLogo();
    }

    public void SwapLogo()
    {
        Texture2D actorTexture = actorUpdater.GetAvatarData.playerPatch;
        logoTabletImage.texture = actorTexture;
    }
}
