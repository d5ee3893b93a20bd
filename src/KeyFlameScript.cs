using UnityEngine;

/// <summary>
/// Key flame: after its spawner is killed, touching its trigger sends it to the boss door, where it
/// reports the key as placed.
/// </summary>
public class KeyFlameScript : MonoBehaviour {
	// vars
	public bool attachedSpawnerKilled = false;
	private bool sendFlame = false;
	public Transform destination;
	
	/// <summary>
	/// Delay in seconds before the flame starts moving; it is never reset.
	/// </summary>
	private float sendTimer = 1.5f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// send_time management
		if(sendFlame){
			sendTimer -= Time.deltaTime;
			
			if(sendTimer <= 0){
				// Moving a fixed fraction of the remaining distance slows the flame near the
				// target, so the 0.1 threshold below is needed to finish the trip.
				transform.position = Vector3.Slerp(transform.position,destination.position,Time.deltaTime);
			}
		}
		
		// once reached destination:
		if(Vector3.Distance(transform.position,destination.position) < 0.1f && sendFlame){
			// set so flame stops moving
			sendFlame = false;
			
			// turn on light source
			light.enabled = true;
			
			// play audio
			audio.Play();
			
			// attach to door
			transform.parent = GameObject.Find("BossDoor").transform;
			
			// alert level manager
			GameObject.Find("LevelController").SendMessage("KeyPlaced");
		}
	}
	
	//when something is in the trigger box...send key flame to lock on the door
	void OnTriggerEnter(Collider col){
		
		if(attachedSpawnerKilled){
			sendFlame = true;
			// Disabling the collider stops the trigger from firing again.
			collider.enabled = false;
		}
	}
	
	void OnTriggerStay(Collider col){
		
		if(attachedSpawnerKilled){
			sendFlame = true;
			collider.enabled = false;
		}
	}
	
	//receive a message from the spawner that the player killed
	void SpawnerKilled(){
		attachedSpawnerKilled = true;
	}
}
