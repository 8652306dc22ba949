/// <summary>
/// Exposes a settable LightVehicleReferencesHolder for getting or replacing an object's vehicle
/// references.
/// </summary>
public interface ILightVehicleReference
{
    LightVehicleReferencesHolder LightVehicleReferenceHolder
    {
        get;
        set;
    }

}
