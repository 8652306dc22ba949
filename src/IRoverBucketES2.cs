/// <summary>
/// A rover bucket that reports an integer identifier through GetID.
/// </summary>
public interface IRoverBucketES2
{
    int GetID();
}
