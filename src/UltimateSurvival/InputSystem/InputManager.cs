using UnityEngine;

namespace UltimateSurvival.InputSystem
{
    /// <summary>The scene's input component that GameController.InputManager finds; input itself is read by PlayerInputHandler.</summary>
    public class InputManager : MonoBehaviour
    {
    }
}
