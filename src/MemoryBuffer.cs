/*
 * Holds preallocated collider and raycast-hit arrays, two string lists and one HealthEventData,
 * exposed through read-only properties so callers reuse the same instances instead of allocating
 * new ones.
 */
using System.Collections.Generic;
using UltimateSurvival;

public class MemoryBuffer
{
	public UnityEngine.Collider[] OverlapCast => overlapCast;
	public UnityEngine.RaycastHit[] RaycastHit => raycastHit;

	public List<string> PropertyNameToSave => propertyNameToSave;
	public List<string> PropertyValueToSave => propertyValueToSave;

	public HealthEventData HealthEventData => healthEventData;

	/// <summary>
	/// Fixed capacities of 200 collider slots and 50 hit slots; nothing here resizes them.
	/// </summary>
	private UnityEngine.Collider[] overlapCast = new UnityEngine.Collider[200];
	private UnityEngine.RaycastHit[] raycastHit = new UnityEngine.RaycastHit[50];

	private List<string> propertyNameToSave = new List<string>();
	private List<string> propertyValueToSave = new List<string>();

	private HealthEventData healthEventData = new HealthEventData();
}
