/*
 * On start, compares the configured identifier with the running app's identifier; on a mismatch it
 * destroys the assigned object and quits.
 */
using UnityEngine;

public class SecurityManager : MonoBehaviour {
    public GameObject scriptsGameObject;
    public string appIdentifier;
	
    void Start () {
        Debug.Log(" $$$ appIdentifier : " + appIdentifier);
        Debug.Log(" $$$ Application.identifier : " + Application.identifier);
        // The string comparison is exact and case-sensitive.
        if (appIdentifier != Application.identifier)
        {
            Destroy(scriptsGameObject);
            Application.Quit();
        }
	}
	
	void Update () {

    }
}
