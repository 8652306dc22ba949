/*
 * Lowers the _Cutoff value of this renderer's own material instance by 0.05 every 0.05 seconds in
 * a coroutine.
 */
using System.Collections;
using UnityEngine;

public class FadeIn : MonoBehaviour
{
    
    private Material m_Mat;
    private float alpha;
    void Start() => this.m_Mat = this.GetComponent<Renderer>().material;
    IEnumerator ChangeAlpha()
    {
        alpha = m_Mat.GetFloat("_Cutoff");
        // i starts at 1 and only grows, so the loop keeps lowering _Cutoff, even below zero, while
        // the coroutine runs.
        for(int i =1 ; i>0;i++)
        {
            alpha -= 0.05f;
            m_Mat.SetFloat("_Cutoff", alpha);
            yield return new WaitForSeconds(0.05f);
        }

    }
}
