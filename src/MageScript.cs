/*
 * Drives a ranged enemy. Start scales its health by the level difficulty. Update ticks the stun,
 * death and flinch timers, then picks attack, follow or flee by distance to the player. Attack
 * starts the cast animation, Update charges it for attack_duration, and ShootProjectile then
 * spawns an IceArrow, FireArrow or ArrowScript with damage scaled by difficulty. ApplyDamage
 * arrives by SendMessage, shows a popup, and on death drops loot and alerts nearby Summoners.
 * Contact with a charging player stuns the mage.
 */
using UnityEngine;

public class MageScript : MonoBehaviour {

	public Transform projectile;
	public float flinch_delay;
	public GameObject ShootEffect;
	public float attackRange;
	public GameObject stunnedParticles;
	
	public AudioClip DamageSFX;
	public AudioClip critSFX;
	private bool isDead;
	private LevelControllerScript levelManager;

	public bool FireMage; 
	public bool IceMage;

	public AudioClip MageShootSFX;
	public AudioClip IceShootSFX;
	public AudioClip FireShootSFX;

	//values
	private float attack_cooldown = 2.0f;
	private float attack_duration = 1.5f;
	/// <summary>
	/// Seconds spent so far in the cast animation; the shot fires when this reaches
	/// attack_duration.
	/// </summary>
	private float attack_charge;
	private float fleeSpeed = 1500.0f;
	private float followSpeed = 400.0f;
	public float aggro_range = 25.0f;
	public float flee_range = 5.0f;
	public float stunDuration = 1.0f;

	private GameObject player;
	public float rotate_strength = 0.1f;
	private bool isStunned;
	private float stunTimer;
	private int health;
	private bool aggro;
	public int max_health = 15;
	public float flinch_time = 0.1f;
    public float SummonRadius = 5.0f;
	private Renderer mesh;
	private Shader baseShader;
	
	/// <summary>
	/// Each scalar is multiplied by current_difficulty, so at difficulty 0 scaled health and damage
	/// stay at their base values.
	/// </summary>
	private float health_scalar = 0.2f; // 20%
	private float gold_scalar = 0.25f; // 25%
	private float damage_scalar = 0.1f; // 10%
	
	void Start () {
		levelManager = GameObject.FindGameObjectWithTag ("GameController").GetComponent<LevelControllerScript>();

		// For example, max_health 15 at difficulty 2 gives (int)(15 * 0.2 * 2) = 6 extra, so 21 in
		// all.
		int scaledHealth = (int)(max_health * health_scalar * levelManager.current_difficulty);
		
		max_health += scaledHealth;
		
		health = max_health;
		player = GameObject.Find ("Player");
		stunnedParticles.SetActive (false);
		// The first shot waits a random 2 to 4 seconds.
		attack_cooldown = Random.Range (2.0f, 4.0f);

		foreach(Transform child in transform)
		{
			if(child.gameObject.name == "necromancer")
			{
				mesh = child.gameObject.renderer;
			}
		}
		// Start needs a child named necromancer; its shader is kept so Flinch can be undone.
		baseShader = mesh.material.shader;
	}
	
	void Update () {
		// The collision handlers refresh stunTimer. When it runs out, Up plays, and the decision
		// block below waits for that animation to finish.
		if(isStunned && stunTimer > 0.0f)
		{
			stunTimer -= Time.deltaTime;
			if(stunTimer <= 0.0f)
			{
				isStunned = false;
				stunnedParticles.SetActive(false);
				stunTimer = 0.0f;
				animation.Play("Up");
			}
		}
		// A dead mage stays until Death2 stops playing, so its death animation is seen first.
		if(health <= 0 && !animation.IsPlaying("Death2"))
		{
			Destroy(gameObject);
		}

		// flinch_delay is the countdown started by Flinch; at zero the normal shader returns.
		if(flinch_delay > 0.0f)
		{
			flinch_delay -= Time.deltaTime;
			if(flinch_delay <= 0.0f)
			{
				flinch_delay = 0.0f;
				mesh.material.shader = baseShader;
			}
		}

		// Clamping at zero lets the exact equality test below pass.
		attack_cooldown = Mathf.Max(attack_cooldown - Time.deltaTime, 0.0f);

		// Stunned or dead mages and mages playing the get-up animation neither turn nor act.
		if(isStunned == false && !isDead && !animation.IsPlaying("Up")) {
			TurnTo();
			// While casting, the charge counts up to attack_duration (1.5 s) and the shot fires on
			// the frame it is reached. ShootProjectile then resets the charge and switches to
			// Idle2.
			if(animation.IsPlaying("Magic Attack3")) {
				attack_charge = Mathf.Min(attack_charge + Time.deltaTime, attack_duration);
				if(attack_charge == attack_duration) {
					ShootProjectile();
				} else if(attack_charge > 0.0f) {
					return;
				}
			} else {
				// Squared distances avoid a square root: aggro_range 25 is compared against 625.
				float sqrDistance = (transform.position - player.transform.position).sqrMagnitude;
				if(sqrDistance <= aggro_range*aggro_range) { 
					// Aggro is never cleared here, so once it is set the mage follows from any
					// distance.
					aggro = true;
				}
				// The order is attack when in range and ready, then follow beyond aggro range,
				// then flee inside flee_range. Between flee_range and aggro_range with no shot
				// ready, the mage only turns.
				if(sqrDistance <= attackRange*attackRange && attack_cooldown == 0.0f) { 
					Attack ();
				} else if(sqrDistance > aggro_range*aggro_range && aggro) {
					Follow ();
				} else if(sqrDistance < flee_range*flee_range) {
					Flee();
				}
			}
		}
	}
	
	void Follow() {
		animation.Play("Walk");
		Vector3 dir = (player.transform.position - transform.position).normalized;
		// The force is scaled by deltaTime; fleeing pushes with 1500 against 400 for following.
		transform.rigidbody.AddForce(dir * followSpeed * Time.deltaTime);
	}
	
	void Flee() {
		animation.Play("Walk");
		Vector3 dir = (transform.position - player.transform.position).normalized;
		transform.rigidbody.AddForce(dir * fleeSpeed * Time.deltaTime);
	}
	
	void TurnTo() {
		Quaternion targetRotation = Quaternion.LookRotation(player.transform.position - transform.position);
		Quaternion newRotation = Quaternion.Lerp(transform.rotation, targetRotation, rotate_strength);
		// Zeroing x and z keeps only the yaw part, so the mage turns without pitching or rolling.
		newRotation.x = newRotation.z = 0.0f;
		transform.rotation = newRotation;
	}
	
	void Attack() {
		audio.PlayOneShot(MageShootSFX);

		animation["Magic Attack3"].speed = 2.5f;
		animation.Play("Magic Attack3");
		// Turning slows to 0.01 per frame while casting; ShootProjectile restores 0.1.
		rotate_strength = 0.01f;

		// The muzzle effect appears half a unit ahead of the collider centre and 0.1 higher.
		Vector3 pos = collider.bounds.center + transform.forward * 0.5f;
		pos.y += 0.1f;
		Instantiate (ShootEffect, pos, transform.rotation);
		if(!audio.isPlaying)
		{
			audio.Play();
		}
	}
	
	void ShootProjectile() {
		Vector3 spawnpos = collider.bounds.center + transform.forward;
		Transform arrow = Instantiate (projectile, spawnpos, Quaternion.identity) as Transform;

		if(IceMage)
		{
			// Damage grows by (int)(damage * 0.1 * difficulty). A 4-damage arrow gains 1 at
			// difficulty 3 but nothing at 2, since 0.8 truncates to 0.
			arrow.GetComponent<IceArrow>().damage += (int)(arrow.GetComponent<IceArrow>().damage * damage_scalar * levelManager.current_difficulty);
			arrow.GetComponent<IceArrow>().startDirection = transform.forward;
			audio.PlayOneShot (IceShootSFX);
		}
		else if(FireMage)
		{
			arrow.GetComponent<FireArrow>().damage += (int)(arrow.GetComponent<FireArrow>().damage * damage_scalar * levelManager.current_difficulty);
			arrow.GetComponent<FireArrow>().startDirection = transform.forward;
			audio.PlayOneShot (FireShootSFX);
		}
		else
		{
			arrow.GetComponent<ArrowScript>().damage += (int)(arrow.GetComponent<ArrowScript>().damage * damage_scalar * levelManager.current_difficulty);
			arrow.GetComponent<ArrowScript>().startDirection = transform.forward;
		}
		// Unity names instances with a (Clone) suffix; this gives the copy the prefab's plain
		// name.
		arrow.name = projectile.name;
		attack_cooldown = Random.Range(2.0f, 4.0f);
		attack_charge = 0.0f;
		animation.Play ("Idle2");
		rotate_strength = 0.1f;
	}
	
	void ApplyDamage(CombatSystemScript.DamageInfo di) {
		// A mage that is already dying takes no more hits, drops and summoner calls.
		if(isDead) return;

		// PopupPos is in viewport units, so adding 0.1 lifts the popup by a tenth of the screen
		// height.
		Vector3 PopupPos = Camera.main.WorldToViewportPoint(transform.position);
		PopupPos.y += 0.1f;
		Transform popup = Instantiate (Resources.Load<Transform>("Damage Popup"), PopupPos, Quaternion.identity) as Transform;
		if(di.type == CombatSystemScript.damageType.BASIC)
		{
			// A critical basic hit adds seven blood effects, three ahead and four behind, plus the
			// critical sound.
			if(di.isCritical)
			{
				popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.critColor;
				Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);
				Instantiate(Resources.Load("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);
				audio.PlayOneShot (critSFX);
			}
			else
			{
				audio.PlayOneShot (DamageSFX);

			}
			// Every basic hit, critical or not, spawns this one front blood effect.
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);

		}
		else if(di.type == CombatSystemScript.damageType.LIGHTNING)
		{
			popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.lightningColor;
		}
		else if(di.type == CombatSystemScript.damageType.FIRE)
		{
			popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.fireColor;
		}
		else if(di.type == CombatSystemScript.damageType.COLD)
		{
			popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.coldColor;
		}
		// Damage is subtracted before the death check; health is then clamped to 0 so the bar
		// reads 0.
		health -= di.damage;
		popup.guiText.text = di.damage.ToString();
		
		if(health <= 0) {
			health = 0;
			isDead = true;
			animation.Play("Death2");
			
			// Coins drop half the time, worth 10 to 19 because integer Random.Range excludes its
			// maximum. A health globe drops one time in five.
			if(Random.Range(0.0f, 1.0f) < 0.50f)
			{
				Transform gold = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
				gold.GetComponent<CoinsScript>().amount = Random.Range (10, 20);
			}
			
			if(Random.Range (0.0f, 1.0f) < 0.20f)
			{
				Instantiate(Resources.Load<Transform>("Health Globe"), transform.position, Quaternion.identity);
			}

            // Every Enemy-tagged object named Summoner within SummonRadius is sent this mage's
            // GameObject.
            GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
            for(int i = 0; i < enemies.Length; i++) {
                if(enemies[i].name == "Summoner" && Vector3.Distance (enemies[i].transform.position, transform.position) < SummonRadius) {
                    enemies[i].SendMessage ("SummonEnemies", this.gameObject);
                }
            }
		}
		
		// The killing hit also flinches. Knockback follows the player's facing, scaled by
		// knockback times 50.
		Flinch();
		rigidbody.AddForce(player.transform.forward * di.knockback * 50.0f);
	}
	
	void Flinch() {
		// The Flare shader marks the hit until flinch_time has elapsed in Update.
		mesh.material.shader = Shader.Find("FX/Flare");
		flinch_delay = flinch_time;
	}
	
	void ApplyLifesteal() {
		Instantiate(Resources.Load ("Mage Lifesteal Effect"), transform.position, transform.rotation);
	}

	void OnGUI()
	{
		if(!isDead)
		{
			// Where the obj actually is
			Vector3 objLoc = Camera.main.WorldToScreenPoint(transform.position);
			// Screen y grows upward and GUI y grows downward, so y is flipped. The box then sits
			// 55 pixels left of and 85 above the mage.
			objLoc.y = Screen.height - (objLoc.y + 1);
			Rect box = new Rect(objLoc.x - 55, objLoc.y - 85, 70, 30);
			
			// The string to display above the floating bar
			string healthBar = health.ToString() + "/" + max_health.ToString();
			
			// Draw outline and draw the floating bar
			GUIDisplay guiDisplay = new GUIDisplay();
			guiDisplay.DrawOutline(box, healthBar, Color.black, Color.white, 13);
			// The health bar is drawn 25 pixels below the text.
			box.y += 25;
			guiDisplay.DrawFloatingHealth(box, health, max_health, 110.0f, 6.0f);
		}
	}
	
	void OnCollisionEnter(Collision col)
	{
		if(col.gameObject.tag == "Player")
		{
			PlayerScript playerscript = col.gameObject.GetComponent<PlayerScript>();
			if(playerscript.state == PlayerScript.PlayerState.CHARGING)
			{
				stunTimer = stunDuration;
				isStunned = true;
				animation.Play ("Sits");
				stunnedParticles.SetActive (true);
			}
		}
	}
	
	/// <summary>
	/// Staying in contact with a charging player keeps resetting stunTimer, so the stun lasts
	/// stunDuration from the last contact.
	/// </summary>
	void OnCollisionStay(Collision col)
	{
		if(col.gameObject.tag == "Player")
		{
			PlayerScript playerscript = col.gameObject.GetComponent<PlayerScript>();
			if(playerscript.state == PlayerScript.PlayerState.CHARGING)
			{
				stunTimer = stunDuration;
				isStunned = true;
				animation.Play ("Sits");
				stunnedParticles.SetActive (true);
			}
		}
	}
}
