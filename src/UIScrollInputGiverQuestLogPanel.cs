/*
 * Scroll forwarder that, 0.2 s real time after changeDescriptionRaycast, lets the description text
 * receive raycasts only while the scrollbar is active.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIScrollInputGiverQuestLogPanel : UIScrollInputGiver {
    [SerializeField] private TextMeshProUGUI decriptionText;
    [SerializeField] private GameObject scrollbar;

    public void changeDescriptionRaycast() {
        StartCoroutine(changeDescriptionRaycastCoroutine());
    }

    public IEnumerator changeDescriptionRaycastCoroutine() {
        yield return new WaitForSecondsRealtime(0.2f);
        decriptionText.raycastTarget = scrollbar.activeSelf;
    }
}
