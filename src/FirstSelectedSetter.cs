/*
 * Sets which object the EventSystem on this GameObject treats as first selected, then re-selects
 * it after one frame so it shows as highlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FirstSelectedSetter : MonoBehaviour
{
    EventSystem _es;
    
    void Start()
    {
        _es = GetComponent<EventSystem>();
    }

    public void SetFirstSelected(GameObject objToSelect)
    {
        _es.firstSelectedGameObject = objToSelect;
        
        StartCoroutine(higlight());
    }

    System.Collections.IEnumerator higlight()
    {
        // The EventSystem ignores a request to select the object that is already selected.
        // Clearing the selection and waiting a frame forces a fresh selection event and highlight.
        _es.SetSelectedGameObject(null);
        yield return null;
        _es.SetSelectedGameObject(_es.firstSelectedGameObject);
    }

}
