namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>The quad's own readouts on its screen.</summary>
    public interface IQuadParams
    {
    }
}
