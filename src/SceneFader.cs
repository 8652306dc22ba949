/*
 * Fades a full-screen image out from Awake, lowering alpha by 0.2 per second of frame time, about
 * five seconds from opaque, until alpha reaches zero or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour
{

    [SerializeField] Image background;

    float alphaValue = 1;

    void Awake()
    {
        StartCoroutine(FadeBackground());
    }
    IEnumerator FadeBackground() 
    {
        while (background.color.a > 0)
        {
            alphaValue -= Time.deltaTime * 0.2f;
            background.color = new Color(255, 255, 255, alphaValue);
            print(background.color);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
