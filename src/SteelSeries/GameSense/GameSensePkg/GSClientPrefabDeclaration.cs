/*
 * Hands the serialized client prefab to GSClient.DeclareInstancePrefab during Awake.
 */
using SteelSeries.GameSense;
using UnityEngine;

namespace SteelSeries.GameSense.GameSensePkg
{
	internal class GSClientPrefabDeclaration : MonoBehaviour
	{
		[SerializeField]
		private GSClient clientPrefab;

		private void Awake()
		{
			GSClient.DeclareInstancePrefab(clientPrefab);
		}
	}
}
