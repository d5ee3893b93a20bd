/*
 * Drives a boss enemy as a state machine that Update runs each frame: cooldowns tick down first,
 * then the handler for currentState runs, then any flinch shader swap is timed out. The boss stays
 * IDLE until AggroTriggered moves it to CHASE. CHASE is the hub that picks a summon, a fireball
 * volley or a melee swing, and each of those returns to CHASE when its animation ends. ApplyDamage
 * lowers health, flinches the mesh and switches to DYING at zero, and OnGUI draws a health bar
 * once aggro is set.
 */
using UnityEngine;

public class BossScript : MonoBehaviour 
{
	public enum states
	{
		CAST_FIREBALL,
		CHASE,
		CAST_SUMMON,
		IDLE,
		ATTACKING,
		DYING
	};

	/// <summary>
	/// fireballTimer and summonTimer count down to zero as cooldowns, while castTimer and
	/// summonCastTimer count up during a cast until castDuration or summonCastDuration is reached.
	/// </summary>
	public float fireballCooldown;
	float fireballTimer;
	float castDuration = 1.5f;
	float castTimer;

	public float summonCooldown;
	float summonTimer;
	float summonCastDuration = 1.75f;
	float summonCastTimer;

	/// <summary>
	/// Time into the current melee swing; Attack enables the staff collider once it reaches 0.3
	/// seconds.
	/// </summary>
	float attackTimer;
	float attackStartTime = 1f;

	public GameObject projectile;
	public GameObject enemyToSummon;

	public states   currentState = states.IDLE;
	public float    flinch_delay;
	public float    flinch_time = 0.1f;
	GameObject      player;
	Vector3         toPlayer;
	float           moveSpeed = 35;
	float           distanceToPlayer;
	Renderer        mesh;
	Shader          baseShader;
	/// <summary>
	/// Set by AggroTriggered; it gates the health bar in OnGUI.
	/// </summary>
	bool            aggro = false;
	GameObject      staff;
	public float    maxHealth = 150f;
	float           health;

	public AudioClip DeathSound;
	public AudioClip MagicIncantation;
	public AudioClip magic_charge;
    public AudioClip SummonIncantation;
    public AudioClip PhysicalAttackSound;

    public GameObject Dust;

    GameObject particle;

	void Start()
	{
        // The player and the staff are looked up once, by tag and by name, so both must exist when
        // the boss starts.
        player = GameObject.FindGameObjectWithTag("Player");
		animation["Walk"].speed = 0.6f;
		health = maxHealth;
		// The first fireball can start 1 second after Start and the first summon after 6 seconds;
		// after that the public cooldowns apply.
		fireballTimer = 1f;
		summonTimer = 6f;
		staff = GameObject.Find("boss_staff");

		// mesh is the renderer of the child named "necromancer", and its shader is saved so that
		// Flinch can be undone.
		foreach(Transform child in transform)
		{
			if (child.gameObject.name == "necromancer")
			{
				mesh = child.gameObject.renderer;
			}
		}

		baseShader = mesh.material.shader;
		audio.volume = 0.5f;
		animation["Magic Attack3"].speed *= 2;
	}

	void Update()
	{
		// Cooldowns run before the state handler, so the handler sees this frame's timer values.
		UpdateCooldowns();

		switch (currentState)
		{
			case states.IDLE:
				Idle();
				break;
			case states.CHASE:
				Chase();
				break;
			case states.CAST_FIREBALL:
				CastFireball();
				break;
			case states.CAST_SUMMON:
				CastSummon();
				break;
			case states.ATTACKING:
				Attack();
				break;
			case states.DYING:
				Death();
				break;
		}
		
		// flinch_delay is set by Flinch. When it runs out, the saved shader is restored, and
		// zeroing it stops any further countdown.
		if (flinch_delay > 0)
		{
			flinch_delay -= Time.deltaTime;
			if (flinch_delay <= 0)
			{
				flinch_delay = 0;
				mesh.material.shader = baseShader;
			}
		}
	}

	void UpdateCooldowns()
	{
		fireballTimer -= Time.deltaTime;
		// Both timers are clamped at zero because Chase, CastFireball and CastSummon test them for
		// exactly 0.
		if (fireballTimer < 0f)
			fireballTimer = 0f;
		summonTimer = Mathf.Max(summonTimer - Time.deltaTime, 0f);
	}

	void Idle()
	{
		animation.Play("Idle1");
	}

	void Chase()
	{
		UpdateTargetInfo();
		animation.Play("Walk");
		transform.LookAt(player.transform.position);
		// Movement stops within 3 units, the same range that allows a melee swing. Because
		// toPlayer is not normalized, speed grows with distance: at 6 units away the velocity is 6
		// * 35 / 60 = 3.5 units per second.
		if (distanceToPlayer > 3f)
		{
			// At any frame rate the speed is about 35 / 60 ≈ 0.58 units per second along the
			// unnormalized toPlayer.
			rigidbody.velocity = toPlayer * moveSpeed / 60.0f;
		}
		// The order sets the priority: a ready summon wins over a ready fireball, and melee is
		// chosen only when neither is ready. summonTimer stays at 0 here, so CastSummon starts
		// counting its cast.
		if (summonTimer == 0)
		{
			currentState = states.CAST_SUMMON;
			animation.Play("Magic Attack");
            audio.Stop();
            audio.clip = SummonIncantation;
            audio.Play();
			Instantiate(Resources.Load("Boss Resurrect Effect"), transform.position + transform.forward * 4, Quaternion.Euler(-90, 0, 0));
		}
		else if (fireballTimer <= 0)
		{
			fireballTimer = 0;
			currentState = states.CAST_FIREBALL;
			animation.Play("Magic Attack3");
            audio.Stop();
            audio.clip = magic_charge;
            audio.Play(); 
			Instantiate(Resources.Load("Boss Missile Charge"), transform.position + transform.forward * 2 + new Vector3(0, 1.5f, 0), Quaternion.identity);
		}
		else if (distanceToPlayer < 3f)
		{
			currentState = states.ATTACKING;
			animation.Play("Attack");
			staff.GetComponent<BossStaffScript>().hitPlayer = false;
		}
	}

	void UpdateTargetInfo()
	{
		toPlayer = player.transform.position - transform.position;
		distanceToPlayer = Vector3.Distance(player.transform.position, transform.position);
	}

	/// <summary>
	/// While fireballTimer is still 0 the cast charges. After 1.5 seconds ShootProjectiles fires
	/// and restarts the cooldown, which sends later frames to the else branch, where the boss waits
	/// for the animation to finish before chasing again.
	/// </summary>
	void CastFireball()
	{
		if (fireballTimer == 0)
		{
			castTimer += Time.deltaTime;
			if (castTimer >= castDuration)
			{
				ShootProjectiles(toPlayer.normalized);
			}
		}
		else
		{
			if(!animation.IsPlaying("Magic Attack3"))
				currentState = states.CHASE;
		}
	}

	/// <summary>
	/// Three projectiles spawn one unit ahead, turned -30, 0 and +30 degrees about the vertical
	/// axis from the boss's facing. Resetting castTimer and setting fireballTimer ends the charge.
	/// </summary>
	void ShootProjectiles(Vector3 direction)
	{
		GameObject p = Instantiate(projectile, transform.position + transform.forward, transform.rotation) as GameObject;
		p.transform.Rotate(0, -30, 0);
		Instantiate(projectile, transform.position + transform.forward, transform.rotation);
		GameObject p2 = Instantiate(projectile, transform.position + transform.forward, transform.rotation) as GameObject;
		p2.transform.Rotate(0, 30, 0);
		castTimer = 0f;
		fireballTimer = fireballCooldown;
        audio.Stop();
        audio.clip = MagicIncantation;
        audio.Play(); 
	}

	/// <summary>
	/// This follows the same pattern as CastFireball with a 1.75 second cast. Summon resets the
	/// cooldown, which ends the charging branch.
	/// </summary>
	void CastSummon()
	{
		if (summonTimer == 0)
		{
			summonCastTimer += Time.deltaTime;
			if (summonCastTimer >= summonCastDuration)
			{
				Summon();
			}
		}
		else
		{
			if (!animation.IsPlaying("Magic Attack"))
				currentState = states.CHASE;
		}
	}

	/// <summary>
	/// The reveal effect and the summoned enemy both appear 4 units in front of the boss.
	/// </summary>
	void Summon()
	{
		Instantiate(Resources.Load("Boss Summon Reveal"), transform.position + transform.forward * 4, Quaternion.Euler(-90, 0, 0));
		Instantiate(enemyToSummon, transform.position + transform.forward * 4, transform.rotation);
		summonCastTimer = 0f;
		summonTimer = summonCooldown;
	}

	/// <summary>
	/// The staff collider is enabled from 0.3 seconds into the swing. When the Attack animation
	/// ends it is disabled again and the timer is reset.
	/// </summary>
	void Attack()
	{
		attackTimer += Time.deltaTime;
		if (attackTimer >= 0.3f)
		{ staff.collider.enabled = true; }

		if (!animation.IsPlaying("Attack"))
		{
			currentState = states.CHASE;
			staff.collider.enabled = false;
			attackTimer = 0f;
		}
	}

	/// <summary>
	/// Once the Death1 animation has finished, dust is spawned at three times its scale; the
	/// non-null particle blocks a second spawn.
	/// </summary>
	void Death()
	{   	
		if (!animation.IsPlaying("Death1") && particle == null)
        {            
            particle = Instantiate(Dust, transform.position + transform.forward * 2, transform.rotation) as GameObject;            
            particle.transform.localScale *= 3;
        }
	}

	/// <summary>
	/// The popup is placed in viewport coordinates, 0.1 above the boss's projected position. Only
	/// BASIC damage spawns blood: one effect every time, plus seven more on a critical, three in
	/// front and four behind.
	/// </summary>
	void ApplyDamage (CombatSystemScript.DamageInfo di)
	{
		Vector3 textPos = Camera.main.WorldToViewportPoint(transform.position);
		textPos.y += 0.1f;

		Transform DamageText = Instantiate(Resources.Load<Transform>("Damage Popup"), textPos, Quaternion.identity) as Transform;

		if (di.type == CombatSystemScript.damageType.BASIC)
		{
			if (di.isCritical)
			{
				DamageText.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.critColor;
				Instantiate(Resources.Load("Blood Effect"), transform.position + transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position + transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position + transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position - transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position - transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position - transform.forward * .5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), transform.position - transform.forward * .5f, transform.rotation);
			}
			Instantiate(Resources.Load("Blood Effect"), transform.position + transform.forward * .5f, transform.rotation);
			
		}
		else if (di.type == CombatSystemScript.damageType.LIGHTNING)
		{
			DamageText.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.lightningColor;
		}
		else if (di.type == CombatSystemScript.damageType.FIRE)
		{
			DamageText.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.fireColor;
		}
		else if (di.type == CombatSystemScript.damageType.COLD)
		{
			DamageText.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.coldColor;
		}
		// Health can drop below zero here; the death branch clamps it to 0.
		health -= di.damage;
		DamageText.guiText.text = di.damage.ToString();
		Flinch();
		// On death, audio source 2 (started by AggroTriggered) is stopped and source 3 is played.
		// The boss collider is disabled and OpenDoor is broadcast to the object named "Minecart
		// Exit".
		if (health <= 0)
		{
			GetComponents<AudioSource>()[2].Stop();
			GetComponents<AudioSource>()[3].Play();
			health = 0;
			animation.Play("Death1");
			collider.enabled = false;
            audio.Stop();
            audio.clip = DeathSound;
            audio.Play();
			currentState = states.DYING;
			GameObject.Find("Minecart Exit").BroadcastMessage("OpenDoor");
		}
	}

	/// <summary>
	/// The mesh is switched to a flare shader for flinch_time seconds, and Update restores
	/// baseShader afterwards. Audio source 1 starts only if it is not already playing, so rapid
	/// hits do not restart it.
	/// </summary>
	void Flinch()
	{
		mesh.material.shader = Shader.Find("FX/Flare");
		flinch_delay = flinch_time;
		if (!GetComponents<AudioSource>()[1].isPlaying)
			GetComponents<AudioSource>()[1].Play();
		
	}

	void ApplyLifesteal()
	{
		
	}

	/// <summary>
	/// Moves the boss into CHASE, turns on the health bar and starts audio source 2.
	/// </summary>
	void AggroTriggered()
	{
		aggro = true;
		currentState = states.CHASE;
		GetComponents<AudioSource>()[2].Play();
	}

	/// <summary>
	/// On a 1200-pixel-wide screen the frame is 400 by 30 at x 400. The fill is inset by 1 pixel,
	/// so at half health it is 398 * 0.5 = 199 pixels wide.
	/// </summary>
	void OnGUI()
	{
		if (aggro)
		{
			GUIDisplay guiDisplay = new GUIDisplay();
			Rect RectPosition = new Rect(Screen.width / 3, 25, Screen.width / 3, 30);
			guiDisplay.DrawRectangle(RectPosition, Color.black);
			RectPosition.width -= 2;
			RectPosition.width *= health / maxHealth;
			RectPosition.x += 1;
			RectPosition.y += 1;
			RectPosition.height -= 2;
			guiDisplay.DrawRectangle(RectPosition, new Color(0.9f, 0.1f, 0.1f, 0.7f));
			guiDisplay.DrawOutline(new Rect(Screen.width / 3, 25, Screen.width / 3, 30), "King Awdwefawfa", Color.black, Color.white, 16);
		}
	}
}
