/*
 * Melee enemy that turns toward and chases the player-tagged object, attacking on a cooldown when
 * within 1.5 units. A charging player stuns it on contact, freezing movement and attacks until the
 * stun times out. Incoming ApplyDamage messages lower health, show a coloured damage popup and
 * briefly swap the mesh shader as a flinch; at zero health it may drop loot, plays its death
 * animation and is destroyed when that ends. OnGUI draws health above it each frame until death.
 */
using UnityEngine;

public class FollowAndAttack : MonoBehaviour
{

    GameObject player;
    public int damage = 1;
	public float attack_speed = 5.0f;
    public int max_health = 5;
    /// <summary>
    /// Counts up every frame, including during stuns; an attack needs it to reach attack_speed.
    /// </summary>
    float attack_timer;
    int health;
    public AudioClip DamageSFX;
    public AudioClip AttackSFX;
    float flinchDelay;
    float flinchTimer = 0.1f; //Seconds until flinch fades.
    /// <summary>
    /// Material of the child named Mesh; its shader is swapped during a flinch and restored
    /// afterwards.
    /// </summary>
    Material mesh;
    Shader baseShader;
    bool isDead = false;
    public float stunDuration = 1.0f;
    public GameObject stunnedParticles;
    public bool isStunned;
    float stunTimer;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player"); //Find the player object
        health = max_health; //Start with full health

        // A direct child named Mesh is required, since its material is read just after the loop.
        foreach (Transform t in transform)
        {
            if (t.gameObject.name == "Mesh")
            {
                mesh = t.gameObject.renderer.material;
            }
        }
        baseShader = mesh.shader;
        // A random head start of 0–5 s staggers the first attacks among several spawners of this
        // enemy.
        attack_timer = Random.Range(0.0f, 5.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (isStunned && stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;
            if(stunTimer <= 0)
            {
                isStunned = false;
                stunnedParticles.SetActive(false);
                stunTimer = 0;
                // Resetting here forces a full attack_speed wait after a stun, so the enemy cannot
                // strike the moment it recovers.
                attack_timer = 0.0f;
            }
        }

        float distance_to_player = Vector3.Distance(transform.position, player.transform.position); //Distance to player
        attack_timer += Time.deltaTime;

        if(!isStunned && !isDead)
        {
            TurnTo();

            // Chase sets velocity each frame, while attacking leaves the last chase velocity in
            // place.
            if (distance_to_player < 1.5f)
            {
                Attack();
            }
            else
            {
                Chase();
            }
        }

        if (flinchDelay > 0.0f)
        {
            flinchDelay -= Time.deltaTime; 
            if (flinchDelay <= 0)
            { 
                flinchDelay = 0;
                mesh.shader = baseShader;
            }
        }
    }

    void Attack()
    {
        // With the default attack_speed of 5, an attack lands at most once every five seconds.
        if (attack_timer >= attack_speed && !isDead)
        {
            audio.PlayOneShot(AttackSFX);
            animation["Attack"].speed = 2.0f;
            animation.Play("Attack");
            player.gameObject.SendMessage("ApplyDamage",damage);
            attack_timer = 0.0f;
        }
    }

    void Chase()
    {
        animation["Spider_walk"].speed = 3.0f;
        animation.Play("Spider_walk");
        Vector3 direction_to_player = player.transform.position;
        direction_to_player.y = transform.position.y; // Keep our height level
        Vector3 direction = direction_to_player - transform.position;
        // Speed scales with distance, at any frame rate: 10 units away gives 10 * 20 / 60 ≈ 3.3
        // units/s, slowing as the enemy closes in.
        rigidbody.velocity = direction * 20.0f / 60.0f;
    }
		
	void TurnTo() { //Face player
		Quaternion targetRotation;
		float turnSpeed = 1.5f;
		float t;
		Quaternion newRotation;
		
		targetRotation = Quaternion.LookRotation(player.transform.position - transform.position);

		t = turnSpeed*Time.deltaTime;
		// Clamps the blend on long frames so the rotation never overshoots the target.
		if (t > 1) t=1;
		newRotation = Quaternion.Lerp(transform.rotation, targetRotation, t);
		newRotation.x = 0; //Restrict rotation purely to the Y axis
		newRotation.z = 0;

		transform.rotation = newRotation;
	}

    // Draws health
    void OnGUI()
    {
        if (!isDead)
        {
            Vector3 bottomleft = Camera.main.WorldToScreenPoint(transform.position);
            // Screen coordinates have their origin bottom-left and GUI coordinates top-left, so y
            // is flipped.
            bottomleft.y = Screen.height - (bottomleft.y + 1);
            // Places the label box up and to the left of the enemy's screen position.
            Rect r = new Rect(bottomleft.x - 55, bottomleft.y - 85, 60, 30);

            string hp = health.ToString() + "/" + max_health.ToString();
            GUIDisplay guiDisplay = new GUIDisplay();
            guiDisplay.DrawOutline(r, hp, Color.black, Color.white, 13);


            r.y += 25;
            guiDisplay.DrawFloatingHealth(r, health, max_health, 110, 6);
        }
    }


    //Handle and display damage
    void ApplyDamage(CombatSystemScript.DamageInfo di)
    {
        if (!isDead)
        {
            audio.PlayOneShot(DamageSFX);
            // The popup is positioned in viewport space (0 to 1), so +0.10 raises it by a tenth of
            // the screen height.
            Vector3 popupPos = Camera.main.WorldToViewportPoint(transform.position);
            popupPos.y = popupPos.y + .10f;
            Transform popup = Instantiate(Resources.Load<Transform>("Damage Popup"), popupPos, Quaternion.identity) as Transform;
            // Non-critical BASIC damage keeps the popup's default colour.
            if (di.type == CombatSystemScript.damageType.BASIC)
            {
                if (di.isCritical)
                {
                    popup.GetComponent<DamagePopupScript>().basicColor = Color.yellow;
                }
            }
            else if (di.type == CombatSystemScript.damageType.LIGHTNING)
            {
                popup.GetComponent<DamagePopupScript>().basicColor = Color.cyan;
            }
            else if (di.type == CombatSystemScript.damageType.FIRE)
            {
                popup.GetComponent<DamagePopupScript>().basicColor = new Color(1f, 0.6f, 0f);
            }
            // No lower clamp until death, so a large hit can push health below zero briefly.
            health -= di.damage;
            popup.guiText.text = di.damage.ToString();
            
            Flinch();
            if (health <= 0) //If dead
            {
                if (Random.Range(0.0f, 1.0f) < 0.5f)
                {
                    Transform coin = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
                    // Int Random.Range excludes the top, giving 1 to 4 coins; the health globe
                    // roll below is independent.
                    coin.GetComponent<CoinsScript>().amount = Random.Range(1,5);
                }
                if (Random.Range(0.0f, 1.0f) < 0.1f)
                {
                    Instantiate(Resources.Load<Transform>("Health Globe"), transform.position, Quaternion.identity);
                }
                // Clamped so the health label never shows a negative value.
                health = 0;

                animation.Play("Death");
                isDead = true;
                // Disabling the collider and freezing the body stop further hits and pushes during
                // the death animation.
                GetComponent<BoxCollider>().enabled = false;
                rigidbody.velocity = Vector3.zero;
                rigidbody.constraints = RigidbodyConstraints.FreezeAll;
                Destroy(gameObject, animation["Death"].length);

            }
        }
    }

    void Flinch()
    {
        mesh.shader = Shader.Find("FX/Flare");
        // A new hit restarts the 0.1 s flinch instead of stacking.
        flinchDelay = flinchTimer;
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Player")
        {
            PlayerScript ps = col.gameObject.GetComponent<PlayerScript>();
            if (ps.state == PlayerScript.PlayerState.CHARGING)
            {
                stunTimer = stunDuration;
                isStunned = true;
                animation.Play("Idle");
                stunnedParticles.SetActive(true);
            }
        }
    }

    void OnCollisionStay(Collision col)
    {
        if (col.gameObject.tag == "Player")
        {
            PlayerScript ps = col.gameObject.GetComponent<PlayerScript>();
            if (ps.state == PlayerScript.PlayerState.CHARGING)
            {
                // Refreshed every frame of contact, so the stun lasts stunDuration after the last
                // frame a charging player was touching.
                stunTimer = stunDuration;
                isStunned = true;
                animation.Play("Idle");
                stunnedParticles.SetActive(true);
            }
        }
    }
} 
