/*
 * Slides the panel in from offScreenX to onScreenX with a DOTween local-X tween each time it is
 * enabled, and back out on offScreenTween or OnDisable.
 */
using UnityEngine;
using DG.Tweening;

public class FromRightSidePanel : MonoBehaviour
{
    [SerializeField] float onScreenX;
    [SerializeField] float offScreenX;
    [SerializeField] float durationOnScreen;
    [SerializeField] float durationOffScreen;

    [SerializeField] Ease easingType;

    private void Awake()
    {
        transform.position = new Vector3(offScreenX, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// The position is reset before the tween so that every enable starts from off-screen, even
    /// after an earlier exit tween.
    /// </summary>
    private void OnEnable()
    {
        transform.localPosition = new Vector3(offScreenX, transform.localPosition.y, transform.localPosition.z);

        transform.DOLocalMoveX(onScreenX, durationOnScreen).SetEase(easingType);
    }

    public void offScreenTween()
    {
        transform.DOLocalMoveX(offScreenX, durationOffScreen).SetEase(easingType);
    }

    private void OnDisable()
    {
        offScreenTween();
    }
}
