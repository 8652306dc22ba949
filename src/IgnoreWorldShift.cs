/*
 * Moves this object opposite to each world shift reported by MapMagic's WorldShifter.
 */
using MapMagic;
using UnityEngine;

public class IgnoreWorldShift : MonoBehaviour
{
    void Start()
    {
        WorldShifter.OnWorldShiftedStart += RevertWorldShift;
    }

    void OnDestroy()
    {
        WorldShifter.OnWorldShiftedStart -= RevertWorldShift;
    }

    void RevertWorldShift(Vector2 shift)
    {
        // shift.y applies to world z, so a shift of (100, -50) moves x down by 100 and z up by 50.
        transform.position = new Vector3(
            transform.position.x - shift.x,
            transform.position.y,
            transform.position.z - shift.y);
    }
}
