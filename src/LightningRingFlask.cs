/*
 * A pickup that is pushed upward on spawn and tumbles forward until it drops to a height of 0.3,
 * where it stops as a kinematic body. Within 4 units it drifts toward the Player-tagged object,
 * and on contact it grants a lightning ring flask. It then moves out of the way and is destroyed
 * about three seconds later.
 */
using UnityEngine;

public class LightningRingFlask : MonoBehaviour {
	
	bool used = false;

	int curTargIndex = 0;
	GameObject playerPos;
	Vector3 v;
	float dist;
	float timer = 3;
	Vector3[] targs = new Vector3[4];
	Vector3 curTarg = Vector3.zero;
	float speed = 5f;
	bool spawning = true;
	
	void Start () 
	{
		transform.Rotate (0, -90, 0);
		playerPos = GameObject.FindGameObjectWithTag("Player");




		rigidbody.AddForce (0, 250, 0);
	}

	void Update () 
	{
		float step = speed * Time.deltaTime;
	

		v = playerPos.transform.position - transform.position;
		dist = v.magnitude;
		if (dist <= 4)
		{
			
			transform.position = Vector3.MoveTowards (transform.position, playerPos.transform.position, step);
		}


		if(spawning){
			ShootFlask();
		}

		if (used)
		{
			timer-= Time.deltaTime;
			// While timer counts down from 3, the object is parked at this distant point each
			// frame and its collider stays off.
			Vector3 away = new Vector3(999,999,999);
			transform.position = away;
		}

		if (timer < 0)
		{
			Destroy(gameObject);
		}

	}


	void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "Player")
		{
			PlayerScript player = other.gameObject.GetComponent<PlayerScript>();
			if (player)
			{
				player.SendMessage ("GainFlask", FlaskController.Flask.LIGHTNING_RING);
				used = true;
				collider.enabled = false;
			}
		}
	}

	void ShootFlask()
	{

		// Once at or below 0.3, the height is clamped and physics stops; spawning turns false, so
		// ShootFlask never runs again.
		if (transform.position.y <= 0.3f) {

			spawning = false;
			Vector3 down = transform.position;
			down.y = 0.3f;
			transform.position = down;
			rigidbody.isKinematic = true;

		} else {
			transform.Translate (transform.forward /5);
			transform.Rotate(1280 * Time.deltaTime, 0, 0);
		}

	}





}
