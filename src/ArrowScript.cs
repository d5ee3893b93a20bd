/*
 * Steers a projectile toward the player-tagged object until it passes them, then lets it fly
 * straight on, and applies damage and knockback on contact. Each frame adds acceleration to the
 * rigidbody velocity rather than setting it, so turns are gradual. The object is destroyed once
 * its particle system has no live particles or its age passes lifeTime; a hit only hides it.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour {

    public int damage = 4;
    public float lifeTime = 1.0f;
    private float speed = 20.0f;
    private float knockback = 3.0f;
    private GameObject player;
    public Vector3 startDirection = Vector3.zero;
    private float timer = 0.0f;
    /// <summary>
    /// Once set, homing stops for the rest of the projectile's life.
    /// </summary>
    private bool passedPlayer = false;
	
	// Use this for initialization
	void Start () {
        player = GameObject.FindGameObjectWithTag("Player");
        rigidbody.velocity = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {

        timer += Time.deltaTime;

        if (passedPlayer)
        {
            rigidbody.velocity += startDirection * speed * Time.deltaTime;
        }
        else
        {
            Vector3 direction_to_player = player.transform.position - transform.position;
            Vector3 direction = direction_to_player.normalized;

            // 0.25 is the cosine of roughly 75.5 degrees: while the player lies within that angle
            // of startDirection, keep accelerating toward them. startDirection is not changed
            // while homing, so the test is always against the launch direction.
            if (Vector3.Dot(startDirection, direction) >= 0.25f)
            {
                rigidbody.velocity += direction * speed * Time.deltaTime;
            }
            else
            {
                passedPlayer = true;

                if (rigidbody.velocity != Vector3.zero)
                {
                    // Lock onto the current heading; if velocity is still zero the previous
                    // startDirection is kept.
                    startDirection = rigidbody.velocity.normalized;
                }

                rigidbody.velocity += startDirection * speed * Time.deltaTime;
            }
 
        }

        if (particleSystem.particleCount == 0)
        {
            Destroy(gameObject);
        }
        if (timer > lifeTime)
        {
            Destroy(gameObject);
        }
	}

    private void OnTriggerEnter(Collider other)
    {
        // Passes anything not tagged Enemy, and also objects named Barrel or WoodCrate whatever
        // their tag.
        if(other.gameObject.tag != "Enemy" || other.gameObject.name == "Barrel" || other.gameObject.name == "WoodCrate")
        {
            if(other.gameObject.tag != "IgnoreProjectiles")
            {
                // Make sure the only collision is with the player or environment
                if (other.gameObject.tag == "Player")
                {
                    other.gameObject.SendMessage("ApplyDamage",damage);
                    // If player is shielding, don't get knocked back
                    if (other.GetComponent<PlayerScript>().state == PlayerScript.PlayerState.CHARGING || other.GetComponent<PlayerScript>().state == PlayerScript.PlayerState.DODGING)
                    {

                    }
                    else
                    {
                        other.gameObject.SendMessage("AddForceVelocity", rigidbody.velocity.normalized * knockback);
                    
                        // Turning off the renderer, emission and light makes the projectile vanish
                        // while live particles fade, after which the particle-count check in
                        // Update destroys it.
                        renderer.enabled = false;
                        particleSystem.enableEmission = false;
                        light.enabled = false;
                    }
                }
                // If it hits the environment, hide it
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
