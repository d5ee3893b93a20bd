using UnityEngine;

//Controller for the Game Over sign
public class GameOver : MonoBehaviour {


	public GameObject SelectionEffect;

	public bool isQuit = false;

	//Used to determine if the option has been selected or not
	private bool Selected = false;
	// Use this for initialization
	void Start () {
	
		particleSystem.Stop ();
	}
	
	// Update is called once per frame
	// Checks for user controller and activates the associated option
	void Update () {
	
		//Handle Controls
		if(Input.GetAxisRaw("Vertical") > .5f){//Up
			// Each option owns its own particle effect; up highlights Replay and down highlights
			// Quit, and with no input the last choice stays.
			if(isQuit){
				particleSystem.Stop ();
				Selected = false;
			}else{
				particleSystem.Play ();
				Selected = true;
			}
		}else if(Input.GetAxisRaw("Vertical") < -.5f){//Down
			if(isQuit){
				particleSystem.Play ();
				Selected = true;
			}else{
				particleSystem.Stop ();
				Selected = false;
			}
		}//None
		

		// Dodge confirms an option only while that option is highlighted.
		if(Input.GetButtonDown("Dodge") && Selected){

			//If this option is Quit then Quit the game
			if(isQuit){
				Application.Quit ();
			}else{
				//If this option is Replay then restart the game by reloading the current level
				GameObject camera = GameObject.Find ("Main Camera");
				camera.SendMessage("fadeOut", SceneManager.GetLevel());
			}
		}

	}
}
