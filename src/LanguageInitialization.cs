/*
 * Starts the language system with default settings when this component awakes.
 */
using UnityEngine;

public class LanguageInitialization : MonoBehaviour
{
	void Awake() => Language.Init();
}
