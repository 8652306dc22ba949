/*
 * Rocket aim target that reports its transform, whether its GameObject is active, and a settable
 * aimed flag. It destroys its GameObject when OnRocketDamage is called or when the Destroy
 * context-menu entry is used.
 */
using UnityEngine;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;

public class RocketLauncherTarget : MonoBehaviour, IRocketAimTarget
{
    [SerializeField] float delay;
    bool activated;
    float time;

    public Transform Transform => gameObject.transform;
    public bool IsActive => gameObject.activeSelf;
    public bool IsAimed { get; set; } = false;

    private void Update()
    {
        time += Time.deltaTime;

        if (time >= delay && !activated)
        {
            activated = true;
        }
    }

    void OnDestroy()
    {

    }

    [ContextMenu("Destroy")]
    void Destroy()
    {
        Destroy(gameObject);
    }

    public void OnRocketDamage()
    {
        Destroy(gameObject);
    }
}
