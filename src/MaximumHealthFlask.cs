/*
 * Runs a maximum health flask pickup. Start pops it upward, and ShootFlask tumbles it forward
 * until it falls to 0.3, where it becomes kinematic. Update drifts it toward the player inside 4
 * units. On player contact it sends the flask type to PlayerScript, then Update hides it at a far
 * point for 3 seconds before destroying it.
 */
using UnityEngine;

public class MaximumHealthFlask : MonoBehaviour {
	private bool used = false;
	
	private int curTargIndex;
	private GameObject playerPos;
	private Vector3[] targs = new Vector3[4];
	private Vector3 curTarg = Vector3.zero;
	private Vector3 v;
	
	private float dist;
	private float speed = 5;
	private float timer = 3f;
	
	private bool spawning = true;
	
	
	// Use this for initialization
	void Start () {
		transform.Rotate(0,-90,0);
		playerPos = GameObject.FindGameObjectWithTag("Player");
		// ShootFlask waits for this impulse and gravity to bring the flask back down to 0.3 before
		// it stops spinning.
		rigidbody.AddForce(0,250f,0);
	}
	
	void Update () {
		float step = speed * Time.deltaTime;		
		v = playerPos.transform.position - transform.position;
		dist = v.magnitude;
		// This gives gentle homing at 5 units per second once the player is within 4 units.
		if(dist <= 4){
			transform.position = Vector3.MoveTowards(transform.position, playerPos.transform.position, step);
		}
		if(spawning){
			ShootFlask ();
		}
		// Parking runs after homing, so once used the object stays at the far point until the
		// timer goes below zero.
		if(used){
			timer -= Time.deltaTime;
			Vector3 offscreen = new Vector3(999f, 999f, 999f);
			transform.position = offscreen;
		}
		if (timer < 0) {
			Destroy(gameObject);
		}
	}
	void OnCollisionEnter (Collision other){
		if(other.gameObject.tag == "Player"){
			PlayerScript ps = other.gameObject.GetComponent<PlayerScript>();
			if(ps){
				ps.SendMessage("GainFlask", FlaskController.Flask.MAX_HEALTH);
				used = true;
				// The collider is disabled so only the first contact grants the flask.
				this.collider.enabled = false;
			}
		}		
	}
	
	void OnGUI() {
		if(used){
			GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Label"));
			style.alignment = TextAnchor.MiddleCenter;
			style.normal.textColor = Color.white;
			style.fontSize = 16;
			Vector3 worldPosition = Camera.main.WorldToScreenPoint (gameObject.transform.position);
			worldPosition.y = Screen.height - (worldPosition.y + 1);
			GUI.color = new Color(1f,1f,1f,timer/2);
		}
	}
	
	void ShootFlask(){
		if(transform.position.y <= 0.3f){			
			spawning = false;
			Vector3 pos = transform.position;
			pos.y = 0.3f;
			transform.position = pos;
			// Going kinematic stops gravity pulling the flask below the height it was just snapped
			// to.
			rigidbody.isKinematic = true;
		}else{
			transform.Translate(transform.forward/5);
			transform.Rotate(256f*5f*Time.deltaTime,0,0);
		}
	}
}
