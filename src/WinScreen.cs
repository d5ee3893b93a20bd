using UnityEngine;

public class WinScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// The attack button restarts from LevelOne through the camera's fade.
		if(Input.GetButtonDown("Attack")){
			GameObject mainCamera = GameObject.Find("Main Camera");
			// Requires an object named exactly "Main Camera" with a fadeOut receiver.
			mainCamera.SendMessage("fadeOut","LevelOne");
		}
	}
}
