using UnityEngine;

/// <summary>
/// Class que vincula as triggers da solda com o script principal
/// </summary>
public class RoverWelderHandlerTrigger : MonoBehaviour
{
    [SerializeField]
    private RoverWelderHandler welder;
    [SerializeField]
    private int id;

    /// <summary>
    /// Aciona quando a solda detecta algum collider
    /// </summary>
    /// <param name="other">Colider enviado na trigger</param>
    private void OnTriggerEnter(Collider other)
    {
        welder.TriggerEnter(other, id);
    }

    /// <summary>
    /// Aciona quando a solda deixe de detectar algum collider
    /// </summary>
    /// <param name="other">Colider enviado na trigger</param>
    private void OnTriggerExit(Collider other)
    {
        welder.TriggerExit(other);
    }
}
