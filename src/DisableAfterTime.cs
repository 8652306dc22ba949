/*
 * Deactivates its own GameObject once more than lifetime seconds of scaled game time have passed
 * since it was last enabled.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour
{
    [SerializeField] private double lifetime = default;

    private double timeEnabled;

    private void OnEnable()
    {
        timeEnabled = Time.time;
    }

    private void Update()
    {
        if (Time.time - timeEnabled > lifetime)
        {
            gameObject.SetActive(false);
        }
    }
}
