using UnityEngine;

/// <summary>
/// Empty behaviour; it only lets the loading panel object carry a script.
/// </summary>
public class LoadingPanel : MonoBehaviour {
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
