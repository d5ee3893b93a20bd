using UnityEngine;

/// <summary>
/// Holds no logic; Start and Update are empty, so attaching it has no effect.
/// </summary>
public class CameraScript : MonoBehaviour {

	


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	



}
