using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Radiation;
using UnityEngine;

/// <summary>
/// A closed space the player can stand in (a rover cabin, a capsule, an airlock, an outpost).
/// PlayerTriggerAreas report the player entering and leaving it. While its door is shut the
/// player breathes from its oxygen tank, feels its temperature and is shielded from radiation and
/// weather; an open door (by default) exposes the player to the weather again.
/// </summary>
public abstract class InsideArea : MonoBehaviour
{
    [SerializeField] private SingleWaterDevice oxygenDevice;
    [SerializeField] private float temperature = 20f;
    [SerializeField] private float radiationProtection = 50f;
    [SerializeField] private RadiationDamage radiationDamage = RadiationDamage.BLOCKED_BY_INSIDE_STATE;

    /// <summary>The tank the player breathes from while inside with the door shut.</summary>
    public SingleWaterDevice OxygenDevice { get => oxygenDevice; set => oxygenDevice = value; }

    public virtual float Temperature => temperature;

    /// <summary>Protection this area adds against radiation of kind RadiationDamage.</summary>
    public virtual float RadiationProtection => radiationProtection;

    public virtual RadiationDamage RadiationDamage => radiationDamage;

    public abstract bool DoorOpened();

    /// <summary>Told when the area's door opens or shuts; nothing to do by default.</summary>
    public virtual void onDoorOpenClose(bool opened)
    {
    }

    /// <summary>Weather reaches the player inside only while the door is open.</summary>
    public virtual bool SusceptibleToWeatherEffects()
    {
        return DoorOpened();
    }
}
