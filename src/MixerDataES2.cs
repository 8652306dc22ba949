/// <summary>
/// Serializable volume value, with a parameterless constructor alongside.
/// </summary>
public class MixerDataES2
{
    public MixerDataES2() { }
    public MixerDataES2(float volume)
    {
        this.volume = volume;
    }

    public float volume;
}
