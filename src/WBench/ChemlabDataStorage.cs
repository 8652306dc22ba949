/*
 * Holds inspector-assigned chemlab data, the phial product definitions and the empty phial prefab.
 * It exposes them through getters. The list itself is returned, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
	public class ChemlabDataStorage : MonoBehaviour
	{
		[SerializeField]
		private List<PhialData> avaliableProductsData;

		[SerializeField]
		private PhialChemlab emptyPhialPrefab;

		public List<PhialData> AvaliableProductsData => avaliableProductsData;

		public PhialChemlab EmptyPhialPrefab => emptyPhialPrefab;
	}
}
