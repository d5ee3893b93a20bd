/*
 * Breakable prop that is wrecked either by a charging player running into it or by an ApplyDamage
 * message. Wrecking hides the mesh, disables the collider, spawns the Particle prefab, plays the
 * sound and rolls for a drop. Update then waits until both the sound and the spawned particles
 * have stopped before destroying the effect and the barrel.
 */
using UnityEngine;

public class Barrel : MonoBehaviour {
    public GameObject Particle;
    public GameObject Drop;
	public GameObject Spawn;

    /// <summary>
    /// Guards against wrecking twice; part is always assigned before this becomes true, which
    /// Update relies on.
    /// </summary>
    private bool dead = false;
    GameObject part;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (dead && !audio.isPlaying && !part.particleSystem.isPlaying)
        {
            Destroy(part);
            Destroy(gameObject);
        }

	}

	void OnCollisionEnter(Collision other) {
		
		if (other.gameObject.tag == "Player" && !dead)
        {
			PlayerScript ps = other.gameObject.GetComponent<PlayerScript>();
			if (ps.state == PlayerScript.PlayerState.CHARGING)
			{
				part = Instantiate(Particle, transform.position, transform.rotation) as GameObject;

                if (!audio.isPlaying)
                {
                    audio.Play();
                }

				GetComponent<MeshRenderer>().enabled = false;
				GetComponent<Collider>().enabled = false;
				dead = true;

                // The two rolls are independent: coins drop 20% of the time, and Spawn appears
                // only in the remaining 80% with a further 15% chance, so 0.8 × 0.15 = 12%
                // overall.
                if (Random.Range(0.0f, 1.0f) < 0.2f)
                {
                    Transform coin = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
                    // Random.Range with ints excludes the upper bound, giving 1 to 4 coins.
                    coin.GetComponent<CoinsScript>().amount = Random.Range(1, 5);
                }
				else if (Random.Range(0.0f, 1.0f) < 0.15f)
				{
					Instantiate(Spawn, transform.position, transform.rotation);
				}
				
			}
        }
	}
	
	/// <summary>
	/// Same wreck-and-drop sequence as a charged collision; the damage info is not read.
	/// </summary>
	void ApplyDamage(CombatSystemScript.DamageInfo obj) {
		if(!dead)
		{
			part = Instantiate(Particle, transform.position, transform.rotation) as GameObject;
			
			if (!audio.isPlaying)
			{
				audio.Play();
			}
			
			GetComponent<MeshRenderer>().enabled = false;
			GetComponent<Collider>().enabled = false;
			dead = true;
			
			if (Random.Range(0.0f, 1.0f) < 0.2f)
			{
				Transform coin = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
				coin.GetComponent<CoinsScript>().amount = Random.Range(1, 5);
			}
			else if (Random.Range(0.0f, 1.0f) < 0.15f)
			{
				Instantiate(Spawn, transform.position, transform.rotation);
			}
		}
	}
}
