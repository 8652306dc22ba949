using UnityEngine;

/// <summary>
/// Hands a building's per-renderer material copies on to its other renderers, so one colour or
/// damage change reaches every part of the building.
/// </summary>
public static class InstanceMaterialChanger
{
	/// <summary>
	/// Each slot whose shared material is named names[k] takes materials[k]; other slots stay shared.
	/// </summary>
	public static void addMaterialToRenderer(Material[] materials, string[] names, Renderer[] renderers)
	{
		foreach (Renderer renderer in renderers)
		{
			if (renderer == null) continue;
			Material[] slots = renderer.sharedMaterials;
			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i] == null) continue;
				int k = System.Array.IndexOf(names, slots[i].name);
				if (k >= 0 && k < materials.Length)
					slots[i] = materials[k];
			}
			renderer.sharedMaterials = slots;
		}
	}

	/// <summary>
	/// The renderers have the same slots in the same order, so they take the whole list as it is.
	/// </summary>
	public static void addMaterialToRendererIdenticalOrder(Material[] materials, Renderer[] renderers)
	{
		foreach (Renderer renderer in renderers)
		{
			if (renderer != null)
				renderer.sharedMaterials = (Material[])materials.Clone();
		}
	}
}
