/*
 * Context-menu tool that places one copy of a prefab above each SimpleFade object in the open
 * scenes.
 */
using UnityEngine;
using Utils;

public class SpriteSpawner : MonoBehaviour
{
    #region FIELDS

    public GameObject obToResp;

    #endregion

    [ContextMenu("Respawn")]
    public void RespawnObject()
    {
        foreach (var fancySprite in FindObjectsOfType<SimpleFade>())
            {
                GameObject resp = Instantiate(obToResp);
                // Parenting first lets the offset of 30 up and the 90° tilt be given in the fade
                // object's local space; unparenting afterwards keeps the copy at that world pose.
                resp.transform.parent = fancySprite.gameObject.transform;
                resp.transform.localPosition = new Vector3(0,30,0);
                resp.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
                resp.transform.parent = null;
            }
    }
}
