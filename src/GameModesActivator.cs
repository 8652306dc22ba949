/*
 * Keeps serialized button, image and sprite arrays, but its empty Awake means it has no effect at
 * runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using _01_TelsaRen.Scripts.MainMenu;

public class GameModesActivator : MonoBehaviour
{
    [SerializeField] private Button[] buttons;
    [SerializeField] private Image[] images;
    [SerializeField] private Sprite[] normalSprites;
    [SerializeField] private Sprite[] bwSprites;
    
    void Awake()
    {
    }
}
