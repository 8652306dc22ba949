/*
 * Gives each of a renderer's materials whose name contains "_sics" its own instance, so that
 * crack, smog, ice and dirt shader values can be set per object without changing the shared
 * assets. Awake builds the list of those instances once, guarded by init, and can pass them on to
 * extra renderers. The refresh and set methods then write colour or float properties onto every
 * instance in that list. clear and clearAndRefresh run the setup again.
 */
using System.Collections.Generic;
using static Evlemex.OccupyMars.Utils.Keys.Keys;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CracksShaderDetector : MonoBehaviour
{
	/// <summary>
	/// Holds the instances Awake creates for the "_sics" slots, and every setter writes only to
	/// these. Awake appends to it without clearing it, so a rebuild has to go through clear.
	/// </summary>
	public List<Material> otherMaterials = new List<Material>();
	private bool init;
	public Renderer[] anotherMesh;
	private static readonly List<string> otherName = new List<string>();

	/// <summary>
	/// These lists are static, so every detector shares them as scratch buffers. Each Awake clears
	/// them before use, and afterwards they only describe the most recent Awake.
	/// </summary>
	private static readonly List<Material> sharedMaterials = new List<Material>();
	private static readonly List<Material> originalSharedMaterials = new List<Material>();
	private static readonly List<Material> materials = new List<Material>();

	public Renderer[] anotherMeshIdenticalOrder;

	public void Awake()
	{
		if (init) return;
		init = true;
		Transform parent = null;
		// The parent is put back at the end of Awake.
		if (!isActiveAndEnabled) {
			parent = transform.parent;
			transform.SetNullParent();
		}

		otherName.Clear();
		sharedMaterials.Clear();
		originalSharedMaterials.Clear();
		materials.Clear();

		Renderer renderer = GetComponent<Renderer>();
		// originalSharedMaterials becomes the final array. It starts as the shared materials, and
		// each "_sics" slot is swapped for its instance: [A, B_sics, C] ends as [A, instance of
		// B_sics, C], and otherMaterials holds that one instance.
		renderer.GetSharedMaterials(originalSharedMaterials);
		renderer.GetSharedMaterials(sharedMaterials);
		for (int i = 0; i < sharedMaterials.Count; i++) {
			if (sharedMaterials[i].name.Contains("_sics")) {
				otherName.Add(sharedMaterials[i].name);
				
				renderer.GetMaterials(materials);
				otherMaterials.Add(materials[i]);
				originalSharedMaterials[i] = materials[i];
			}
		}

		if (anotherMesh.Length != 0)
			InstanceMaterialChanger.addMaterialToRenderer(otherMaterials.ToArray(), otherName.ToArray(), anotherMesh);

		if (anotherMeshIdenticalOrder.Length != 0)
			InstanceMaterialChanger.addMaterialToRendererIdenticalOrder(originalSharedMaterials.ToArray(), anotherMeshIdenticalOrder);

		// Assigning the mixed array puts the slots without "_sics" back on their shared materials.
		renderer.materials = originalSharedMaterials.ToArray();

		if (parent != null) {
			transform.parent = parent;
		}
	}

	public void SetBuildingColor(Color playerColor)
	{
		for (int i = 0; i < otherMaterials.Count; i++) {
			otherMaterials[i].SetColor("_Color", playerColor);
		}
	}

	public void clear()
	{
		// Both steps are needed before calling Awake again: without resetting init, Awake returns
		// early, and without clearing, it appends the new instances after the old ones.
		otherMaterials.Clear();
		init = false;
		Awake();
	}

	public void refresh(float s, float i, float c, float d)
	{
		// s sets smog, i sets ice, c sets cracks and d sets dirt.
		if (otherMaterials.Count > 0) {
			foreach (Material otherMaterial in otherMaterials) {
				otherMaterial.SetFloat(CracksShaderDetectorKeys.CRACKS_INTENSE, c);
				otherMaterial.SetFloat(CracksShaderDetectorKeys.SMOG_INT, s);
				otherMaterial.SetFloat(CracksShaderDetectorKeys.ICE_INT, i);
				otherMaterial.SetFloat(CracksShaderDetectorKeys.DIRT_MULTIPLER, d);
			}
		}
	}

	public void clearAndRefresh()
	{
		float _s = 0, _i = 0, _c = 0, _d = 0;
		if (otherMaterials.Count > 0) {
			// Only the first instance is read, so after the rebuild every instance gets its
			// values. With no instances, all four values become 0.
			_s = otherMaterials[0].GetFloat(CracksShaderDetectorKeys.SMOG_INT);
			_i = otherMaterials[0].GetFloat(CracksShaderDetectorKeys.ICE_INT);
			_c = otherMaterials[0].GetFloat(CracksShaderDetectorKeys.CRACKS_INTENSE);
			_d = otherMaterials[0].GetFloat(CracksShaderDetectorKeys.DIRT_MULTIPLER);
		}
		clear();
		refresh(_s, _i, _c, _d);
	}

	public void setCracks(Vector3 point)
	{
	}

	public void setCracksByHP(float hpProcentage)
	{
		if (otherMaterials.Count > 0) {
			foreach (Material otherMaterial in otherMaterials) {
				otherMaterial.SetFloat(CracksShaderDetectorKeys.CRACKS_INTENSE, hpProcentage);
			}
		}
	}

	public void setSmogProcentage(float procentage)
	{
		if (otherMaterials.Count > 0) {
			foreach (Material otherMaterial in otherMaterials) {
				otherMaterial.SetFloat(CracksShaderDetectorKeys.SMOG_INT, procentage);
			}
		}
	}

	public void setIceProcentage(float procentage)
	{
		if (otherMaterials.Count > 0) {
			foreach (Material otherMaterial in otherMaterials) {
				otherMaterial.SetFloat(CracksShaderDetectorKeys.ICE_INT, procentage);
			}
		}
	}

	public void setDirtProcentage(float procentage)
	{
		if (otherMaterials.Count > 0) {
			foreach (Material otherMaterial in otherMaterials) {
				otherMaterial.SetFloat(CracksShaderDetectorKeys.DIRT_MULTIPLER, procentage);
			}
		}
	}
}
