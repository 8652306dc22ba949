using UnityEngine;

public class DragableObjectES2
{
    public CordsES2 position;
    public Vector3 euler;
    public int connectedBuildingId;

    public DragableObjectES2()
    {
    }

    /// <summary>
    /// Position is stored through StandardCords and rotation as Euler angles, for saving.
    /// </summary>
    public DragableObjectES2(Transform transform, int connectedBuildingId)
    {
        position = new CordsES2(StandardCords.GetCordsPosition(transform.position));
        euler = transform.rotation.eulerAngles;
        this.connectedBuildingId = connectedBuildingId;
    }
}
