using UnityEngine;

/// <summary>
/// Door switch: forwards the player's interaction to the linked door.
/// </summary>
public class SwitchScript : MonoBehaviour {
	
	// vars
	public GameObject DoorForThisSwitch;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// player interaction = open the door assigned
	void Interact() {
		// Requires the door object to have an OpenTheDoor receiver.
		DoorForThisSwitch.SendMessage("OpenTheDoor");
	}
}
