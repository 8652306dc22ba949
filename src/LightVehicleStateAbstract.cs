using System;
using UnityEngine;

[Serializable]
public abstract class LightVehicleStateAbstract
{
    public class StateSwitchException : Exception
    {
        public StateSwitchException(string type) : base("Cannot switch state from " + type + ".")
        {
        }
    }

    /// <summary>
    /// Saved games store these as int, and SetStateOnLoad casts them back, so reordering or
    /// inserting values changes what loaded saves mean.
    /// </summary>
    public enum LightVehicleState
    {
        Idle_NothingAttached=0,
        Idle_VehicleAttached,
        Idle_ResourcesAttached,
        Drivable_NothingAttached,
        Drivable_VehicleAttached,
        Drivable_ResourcesAttached,
        Unloading
    }

    protected ILightVehicleStateContext lightVehiclestateContext;

    /// <summary>
    ///     Determines which vehicle objects should be active based on the state.
    ///     For example, enableObjectSets[0] will activate MarsTruck Feeder stuff and all listed objects in
    ///     ILightVehicleStateContext.GameObjectSetsToEnable { i=0}.
    ///     Set by ObjectArray defined in inspector, where index, i, number relates to index number of
    ///     ILightVehicleStateContext.GameObjectSetsToEnable
    /// </summary>
    [Header("Enable objects in MarsTruck: 0 - Feeder object; 1 - AttachedVehiclePlatform object; 2 - collection of truck resources visuals;")]
    [SerializeField]
    private bool[] enableObjectSets;

    public abstract LightVehicleState GetNextStateType();
    /// <summary>
    /// Hides object.GetType(); callers typed as this class get the enum instead. It keys the
    /// enabler's States dictionary, so every subclass must return a distinct value or building the
    /// dictionary throws.
    /// </summary>
    public abstract LightVehicleState GetType();

    /// <summary>
    /// Gets enable object set
    /// </summary>
    /// <param name="setIndex">Index(i) of IVeHicleStateContext.GameObjectSetsToEnable[i]</param>
    public bool GetEnableObjectSet(int setIndex)
    {
        // Each state's flag array must be as long as the context's GameObjectSetsToEnable;
        // CheckEnableObjectSets enforces this when States is built.
        if (setIndex >= enableObjectSets.Length)
        {
            throw new Exception("setIndex canot be greater than enableObjectSets.Length. " +
                                       "Make sure each state has enableObjectSets array of the same length as the array in lightVehiclestateContext.");
        }
        return enableObjectSets[setIndex];
    }

    /// <summary>
    /// Checks if the setState array length is the same as (lightVehiclestateContext) array.
    /// </summary>
    /// <param name="setsFromEnabler"></param>
    public void CheckEnableObjectSets(ObjectsArray[] setsFromEnabler)
    {
        if (enableObjectSets.Length != setsFromEnabler.Length)
        {
            throw new Exception("enableObjectSets.Length != setsFromEnabler.Length");
        }
    }

    /// <summary>
    /// This is a refecrence to <see cref="lightVehiclestateContext"/>.
    /// Allows to call LightVehicleEnabler's methods.
    /// </summary>
    /// <param name="lightVehiclestateContext"></param>
    public void Init(ILightVehicleStateContext lightVehiclestateContext)
    {
        this.lightVehiclestateContext = lightVehiclestateContext;
    }

    /// <summary>
    /// Attaching is refused unless a state overrides this.
    /// </summary>
    public virtual bool CanAnotherVehicleBeAttached()
    {
        return false;
    }

    /// <summary>
    /// Drop and EmergencyDrop do nothing by default, so the unload buttons only act in states that
    /// override them.
    /// </summary>
    public virtual void Drop()
    {
    }

    public virtual void EmergencyDrop()
    {
    }

    public virtual void VehicleUpdate()
    {
        lightVehiclestateContext.DoVehicleUpdate();
    }

    public virtual void EnableVehicle()
    {
        lightVehiclestateContext.DoEnableVehicle();
    }

    public virtual void BreakVehicle()
    {
        lightVehiclestateContext.DoBreakVehicle();
    }

    public virtual void DisableVehicle()
    {
        lightVehiclestateContext.DoDisableVehicle();
    }

    public virtual void EnterState()
    {
        // Every object in set i takes this state's flag i, so entering a state fully decides which
        // sets are visible, whatever the previous state showed.
        for (var i = 0; i < lightVehiclestateContext.GameObjectSetsToEnable.Length; i++)
        {
            foreach (var go in lightVehiclestateContext.GameObjectSetsToEnable[i].array)
            {
                var enableGameObject = GetEnableObjectSet(i);
                if (go.activeSelf != enableGameObject)
                {
                    go.SetActive(enableGameObject);
                }
            }

        }
    }

    public virtual void ExitState()
    {
        
    }


    [Serializable]
    public class ObjectsArray
    {
        public GameObject[] array;
    }
}
