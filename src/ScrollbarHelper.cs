/*
 * Move shifts the scrollbar value by moveValue, clamped to 0..1. For example, 0.9 plus 0.25 gives
 * 1, and a negative moveValue steps back toward 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarHelper:MonoBehaviour
{
    [SerializeField] private Scrollbar scrollbar;
    [SerializeField] private float moveValue;

    public void Move()
    {
        scrollbar.value = GetValue();
    }

    private float GetValue()
    {
        if (scrollbar.value + moveValue > 1)
        {
            return 1;
        }
        if (scrollbar.value + moveValue < 0)
        {
            return 0;
        }

        return scrollbar.value + moveValue;
    }
}
