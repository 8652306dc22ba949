public class ConteinerDataES2
{
    public string contenerName;

    /// <summary>
    /// The parameterless constructor lets Easy Save create an instance when loading.
    /// </summary>
    public ConteinerDataES2() { }

    public ConteinerDataES2(string name)
    {
        contenerName = name;
    }
}
