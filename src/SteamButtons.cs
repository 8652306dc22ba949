/*
 * Activates the rover and dino promo objects when the component starts, whatever their saved
 * active state.
 */
using UnityEngine;
using UnityEngine.UI;
public class SteamButtons : MonoBehaviour
{
    [SerializeField] private GameObject RoverPromo;    
    [SerializeField] private GameObject DinoPromo;
    private void Start()
    {
        RoverPromo.SetActive(true);
        DinoPromo.SetActive(true);
    }
  
}
