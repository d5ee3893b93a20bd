/*
 * Runs an ice shards flask pickup. Start pops it up, ShootFlask tumbles it until it lands at 0.3,
 * and Update draws it toward the player within 4 units. Player contact sends the flask type to
 * PlayerScript and stops its particle emission. The used flag then parks the object away until a 3
 * second timer runs out and it is destroyed.
 */
using UnityEngine;

public class IceShardsFlaskScript : MonoBehaviour {

	private bool used = false;

	private GameObject playerPos;
	private Vector3 v;

	private float dist;
	public int amount = 1;
	private float speed = 5;
	private float timer = 3f;

	private bool spawning = true;


	// Use this for initialization
	void Start () {
		transform.Rotate(0,-90,0);
		playerPos = GameObject.FindGameObjectWithTag("Player");

		// ShootFlask relies on this impulse, spinning the flask forward until it falls back to
		// 0.3.
		rigidbody.AddForce(0,250f,0);
	}

	void Update () {
		float step = speed * Time.deltaTime;		
		v = playerPos.transform.position - transform.position;
		dist = v.magnitude;
		// The homing step is 5 units per second times the frame time.
		if(dist <= 4){
			transform.position = Vector3.MoveTowards(transform.position, playerPos.transform.position, step);
		}
		if(spawning){
			ShootFlask ();
		}
		// The far-point move runs after homing, so it overrides homing every frame once picked up.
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
				ps.SendMessage("GainFlask", FlaskController.Flask.ICE_SHARDS);
				used = true;
				// Disabling the collider stops repeated grants, and stopping emission hides the
				// particles while the object waits out its timer.
				this.collider.enabled = false;
				gameObject.particleSystem.enableEmission = false;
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
			// Kinematic keeps physics from moving the flask once it has been snapped to floor
			// height.
			rigidbody.isKinematic = true;
		}else{
			transform.Translate(transform.forward/5);
			transform.Rotate(256f*5f*Time.deltaTime,0,0);
		}
	}
}
