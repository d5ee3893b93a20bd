/*
 * Boss projectile that speeds up along its forward axis and reacts to hitting the player or
 * scenery. Hitting scenery hides it and disables its collider, then destroys it after the
 * particles' start lifetime so trailing particles can fade out.
 */
using UnityEngine;

public class BossProjectileScript : MonoBehaviour
{
    public float speed = 40.0f;
    public int damage = 10;

    void Start()
    {
        // Lifts the spawn point half a unit along the projectile's own up axis.
        transform.Translate(0, 0.5f, 0);
    }

    void Update()
    {
        // Velocity grows by speed units per second every second, with no upper limit here.
        rigidbody.velocity += transform.forward * speed * Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Enemies, Interactable and IgnoreProjectiles objects are passed through untouched.
        if(other.gameObject.tag != "Enemy" && other.gameObject.tag != "Interactable" && other.gameObject.tag != "IgnoreProjectiles"){

            // Make sure the only collision is with the player 
            if (other.gameObject.tag == "Player")
            {
                other.gameObject.SendMessage("ApplyDamage",damage);

                // If player is shielding, don't get knocked back
                if (other.GetComponent<PlayerScript>().state == PlayerScript.PlayerState.CHARGING || other.GetComponent<PlayerScript>().state == PlayerScript.PlayerState.DODGING)
                {

                }
                else
                {
                    // The player hit only hides the projectile; its collider stays enabled and it
                    // is not destroyed here.
                    renderer.enabled = false;
                    particleSystem.enableEmission = false;
                    light.enabled = false;
                }
            }
            // If it hits the environment, destroy it
            else
            {
                renderer.enabled = false;
                particleSystem.enableEmission = false;
                light.enabled = false;
                collider.enabled = false;
                // Waits one particle lifetime so particles already emitted can finish.
                Destroy(gameObject, particleSystem.startLifetime);
            }
        }
    }
}
