/*
 * Spinning loading icon shown while the MapMagic object is generating. It hides itself once
 * generation stops, or at start when there is no controller or map object.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using DG.Tweening;

public class LoadingInfo : MonoBehaviour
{
    public float speed = 1;
    public bool testMode = false;

    void Start()
    {
        if (!GameControllerSecond.Instance || !GameControllerSecond.Instance.MapMagicObject)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            if (!GameControllerSecond.Instance.MapMagicObject.IsGenerating())
                gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (GameControllerSecond.Instance && GameControllerSecond.Instance.MapMagicObject)
        {
            if (GameControllerSecond.Instance.MapMagicObject.IsGenerating() || testMode)
                gameObject.transform.DOLocalRotate(new Vector3(0, 0, -30), speed, RotateMode.LocalAxisAdd);
            else
                gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.DOLocalRotate(new Vector3(0, 0, -30), speed, RotateMode.LocalAxisAdd);
        }
    }
}
