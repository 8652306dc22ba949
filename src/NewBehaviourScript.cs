using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so this component changes no behaviour.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
