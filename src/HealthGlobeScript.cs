using UnityEngine;

// Control for the health regen globe particle
public class HealthGlobeScript : MonoBehaviour {

	private GameObject playerPos;
	public float amplitude = 1;
	public float frequency = 1;

	// Use this for initialization
	void Start () {
		renderer.material.color = new Color (0.6f, 0.0f, 0.0f, 0.5f);
		transform.Translate (0, 0.45f, 0);
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 position = transform.position;
		// Adding only this frame's change in the sine makes the globe bob by amplitude without
		// drifting away.
		position += amplitude * (Mathf.Sin (2 * Mathf.PI * frequency * (Time.time))
			- Mathf.Sin (2 * Mathf.PI * frequency * (Time.time - Time.deltaTime))) 
			* transform.up;
		transform.position = position;

		if (playerPos != null) {
			// After pickup the globe follows the player while its particles finish.
			transform.Translate ((playerPos.transform.position - transform.position) * Time.deltaTime * 10);
		}
	}

	//Called when the player comes into contact with this object
	//If not at full heath then the player gains health, globe is turned invisible and no longer interacts with player
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag == "Player") {				
			PlayerScript ps = other.gameObject.GetComponent<PlayerScript>();
				
			//heal
			if(ps && !ps.IsAtFullHealth()) {
				// Heals 10% of max health, rounded down, e.g. a max of 95 gives 9.
				ps.SendMessage("GainHealth", (int) (ps.maxHealth * 0.1f));
				renderer.enabled = false;
				collider.enabled = false;
					
				//Show particles
				GameObject healthParticle = Instantiate(Resources.Load<GameObject>("Health Pickup Particle"),ps.gameObject.transform.position,Quaternion.identity) as GameObject;
				healthParticle.transform.parent = ps.gameObject.transform;
				playerPos = ps.gameObject;
				// Destruction waits for the emission time plus particle lifetime so the last
				// particles can finish.
				Destroy(this.gameObject, particleSystem.duration + particleSystem.startLifetime);//duration end state
			}

		}
	}
}
