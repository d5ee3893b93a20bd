using UnityEngine;

/// <summary>
/// Fire projectile that homes on the player. It accelerates toward them at speed units per second
/// squared while they lie inside a cone around startDirection. After leaving that cone it keeps
/// accelerating along its current heading. On hitting the player or a blocking object it turns off
/// its renderer, light and emission. It is destroyed once its particles are gone or lifeTime has
/// passed.
/// </summary>
public class FireArrow : MonoBehaviour {
    GameObject player;
    float timer = 0.0f;
    public int damage = 4;
    public float lifeTime = 1.0f;
    public Vector3 startDirection = Vector3.zero;
    bool passedPlayer = false;
    float knockback = 3;
    float speed = 20;

	// Use this for initialization
    void Start() {
        player = GameObject.FindGameObjectWithTag("Player");
        rigidbody.velocity = Vector3.zero;
	}
	
	// Update is called once per frame
    void Update() {
        timer += Time.deltaTime;

        if (passedPlayer)
            rigidbody.velocity += startDirection * speed * Time.deltaTime;
        else
        {
            Vector3 dir = (player.transform.position - transform.position).normalized;

            // With a unit startDirection, 0.25 is about 75.5 degrees. Homing stops for good once
            // the player is further off than that.
            if (Vector3.Dot(startDirection, dir) >= 0.25f)
                rigidbody.velocity += dir * speed * Time.deltaTime;
            else
            {
                passedPlayer = true;
                
                if (rigidbody.velocity != Vector3.zero)
                    startDirection = rigidbody.velocity.normalized;

                rigidbody.velocity += startDirection * speed * Time.deltaTime;
            }
        }

        if (particleSystem.particleCount == 0)
            Destroy(gameObject);

        if (timer > lifeTime)
            Destroy(gameObject);
	}

    void OnTriggerEnter(Collider other) {
        // Other enemies are passed through, except objects named Barrel or WoodCrate; anything
        // tagged IgnoreProjectiles is skipped as well.
        if (other.gameObject.tag != "Enemy" ||
            other.gameObject.name == "Barrel" || other.gameObject.name == "WoodCrate") {

            if (other.gameObject.tag != "IgnoreProjectiles") {

                if (other.gameObject.tag == "Player") {
                    other.gameObject.SendMessage("ApplyDamage", damage);

                    // Damage is sent in every state, but burning, knockback and hiding the arrow
                    // apply only when the player is neither charging nor dodging. Burning never
                    // stacks, and damage 4 gives a burn of 2.
                    if (other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.CHARGING
                     && other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.DODGING) {
                        if (other.gameObject.GetComponent<Burning>() == null) {
                            other.gameObject.AddComponent<Burning>();
                            other.GetComponent<Burning>().StartBurning(damage / 2);
                        }

                        other.gameObject.SendMessage("AddForceVelocity", rigidbody.velocity.normalized * knockback);
                        renderer.enabled = false;
                        particleSystem.enableEmission = false;
                        light.enabled = false;
                    }
                }
                else {
                    renderer.enabled = false;
                    particleSystem.enableEmission = false;
                    light.enabled = false;
                }
            }
        }
    }
}
