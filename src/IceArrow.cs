/*
 * A homing projectile aimed at the player. Update speeds its rigidbody up toward the player until
 * the player falls well away from the firing direction. From then on it speeds up along its last
 * heading. It is removed after lifeTime or once its particles run out. On contact the player takes
 * damage and, unless charging or dodging, is also knocked back and slowed; any other hit only
 * hides the arrow.
 */
using UnityEngine;

public class IceArrow : MonoBehaviour {
	
	private GameObject player;
	private float timer;
	private bool passedPlayer;

	private float knockback = 3.0f;
	private float speed = 20.0f;

	public int damage = 4;
	public float lifeTime = 1.0f;
	public Vector3 startDirection = Vector3.zero;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
		// Velocity starts at zero, so all motion comes from adding speed units per second squared
		// each frame.
		rigidbody.velocity = Vector3.zero;
	}

	void Update () {
		timer += Time.deltaTime;
		if(passedPlayer)
		{
			rigidbody.velocity = rigidbody.velocity + startDirection * speed * Time.deltaTime;
		}
		else
		{
			// startDirection stays fixed while homing, so this compares the original aim with the
			// current bearing to the player. A dot of 0.25 is about 75.5 degrees apart; past that
			// angle the arrow stops steering.
			Vector3 playerDir = (player.transform.position - transform.position).normalized;
			// See if we are passing the player
			if(Vector3.Dot(startDirection, playerDir) >= 0.25f)
			{
				rigidbody.velocity = rigidbody.velocity + playerDir * speed * Time.deltaTime;
			}
			// Store the last direction we faced
			else
			{
				passedPlayer = true;
				if(rigidbody.velocity != Vector3.zero)
				{
					startDirection = rigidbody.velocity.normalized;
				}
				rigidbody.velocity = rigidbody.velocity + startDirection * speed * Time.deltaTime;
			}
		}

		// Cleanup projectile once its particles are gone or its lifetime is over
		if(particleSystem.particleCount == 0)
		{
			Destroy(gameObject);
		}
		if(timer > lifeTime)
		{
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag != "Enemy" || other.gameObject.name == "Barrel" || other.gameObject.name == "WoodCrate")
		{
			if(other.gameObject.tag != "IgnoreProjectiles")
			{
				if(other.gameObject.tag == "Player")
				{
					other.gameObject.SendMessage("ApplyDamage", damage);
					if(other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.CHARGING && other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.DODGING)
					{
						audio.Play();
						other.gameObject.SendMessage ("AddForceVelocity", rigidbody.velocity.normalized * knockback);
						other.GetComponent<PlayerScript>().Slowed = true;
						renderer.enabled = false;
						particleSystem.enableEmission = false;
						light.enabled = false;
						
					}
				}
				else
				{
					renderer.enabled = false;
					particleSystem.enableEmission = false;
					light.enabled = false;
				}
			}
		}
	}			
}
