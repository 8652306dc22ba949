/*
 * On each enable, lets the Rigidbody simulate physics for three seconds, then makes it kinematic
 * so it stays fixed in place.
 */
using UnityEngine;

public class RigidbodyFreeze : MonoBehaviour
 {
     // Start is called before the first frame update
     void Start()
     {

     }
 
     void OnEnable() {
        transform.GetComponent<Rigidbody>().isKinematic = false;
        StartCoroutine(WaitForFreeze());
     }
     
     System.Collections.IEnumerator WaitForFreeze() {
            yield return new WaitForSeconds(3);
            transform.GetComponent<Rigidbody>().isKinematic = true;
     }
 }
