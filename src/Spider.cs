using UnityEngine;



/// <summary>
/// Spider enemy: chases the player or follows a flock, bites when in range, can be stunned by a
/// charge and drops loot on death. Health and damage scale with the level difficulty.
/// </summary>
public class Spider : MonoBehaviour {
	#region Public Variables

	public Vector3 velocity = Vector3.zero;
	public GameObject player;
	public Flocking flock;
	public float safeDist;
	public float maxSpeed = 0.5f;
	public float attackSpeed = 5.0f;
	public float attackDist = 5.0f;
	public int ratDamage = 1;
	public bool flocking = true;
	public float flockDist = 5.0f;
	public int max_health = 5;
	public float SFXReset = 7;
	
	public AudioClip DamageSFX = null;
		public AudioClip AttackSFX = null;
		public AudioClip critSFX = null;

	/// <summary>
	/// Length in seconds of the flare-shader flash after a hit; flinchDelay counts it down, and
	/// zero means no flash is active.
	/// </summary>
	private float flinchTimer = 0.1f;
	private float flinchDelay = 0.0f;
	
	private Material mesh;
	private Shader baseShader;
	
	private int health;
	/// <summary>
	/// Starts equal to SFXReset, so the first ambient sound plays after a full period rather than
	/// on spawn.
	/// </summary>
	private float SFXTimer = 7;
	private float timer = 0;
	
	private bool dead = false;
	
	public GameObject stunnedParticles;
	public bool isStunned;
	public float stunDuration = 1f;
	private float stunTimer = 0f;
	private LevelControllerScript levelManager;
	/// <summary>
	/// Per-difficulty multipliers on the base values; gold_scalar is not read by the shown code.
	/// </summary>
	private float health_scalar = 0.25f;
	private float gold_scalar = 0.2f;
	private float damage_scalar = 0.15f;
	
	#endregion
	
	#region Start - called once before first update
	void Start () {
		
		// Finds the current level manager and scales enemies based on level and difficulty
		levelManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<LevelControllerScript>();
		
		// Runs before any Update, so player is set before distances are measured.
		player = GameObject.FindGameObjectWithTag ("Player");
		
		// Scale health depending on level and difficulty
		int health_scale = (int)(max_health*health_scalar*levelManager.current_difficulty);
		max_health += health_scale;
		// Current health starts full only after max_health has been scaled, so the health bar
		// reads n/n.
		health = max_health;
		
		// Scale damage depending on level and difficulty
		ratDamage += (int)(ratDamage*damage_scalar*levelManager.current_difficulty);
		
		// Only a child named "Mesh" supplies the flinch material; without one, mesh stays null and
		// the next line throws.
		foreach (Transform child in transform) {
            if (child.gameObject.name == "Mesh") {
                mesh = child.gameObject.renderer.material;
            }
        }
        baseShader = mesh.shader;
	}
	#endregion
	
	#region Update - called once per frame
	public void Update () {
		
		// stun check
		// decrements the stun timer
		if (isStunned && stunTimer > 0)
		{
			stunTimer -= Time.deltaTime;
			
			// if the stun timer has expired, turn off the stunned state
			if (stunTimer <= 0)
			{
				isStunned = false;
				stunnedParticles.SetActive(false);
				stunTimer = 0;
				// Resetting the attack timer means a spider that recovers next to the player waits
				// a full attackSpeed before biting.
				timer = 0;
			}
		}
		
		// While stunned, the spider does no movement, sound, attacking or death clean-up. Only the
		// flinch timer below still runs.
		if (!isStunned) {
		
		
			// Spider SFX
			// decrements spider's timer
			SFXTimer -= Time.deltaTime;
			
			// If the timer is 0 or less, trigger the spider sfx
			if(SFXTimer <= 0){
				// The first AudioSource holds the ambient sound and the second holds the attack
				// sound, so their order on the object matters.
				GetComponents<AudioSource>()[0].Play();
				SFXTimer = SFXReset;
			}	
			
			// Direction from the spider to the player
			Vector3 pos = player.transform.position - transform.position;
			
			// If the spider is not flocking and the player is close,
			// head straight for the player
			if(flock == null && Vector3.Distance(player.transform.position,transform.position) < 10){
				// Only spiders without a flock set their own velocity; a flock sets it for flocked
				// spiders.
				velocity = pos.normalized;
			}
			
			
			// A dead spider is removed only after the death animation has finished. A flocked
			// spider is handed to its flock so the flock can drop it from its list.
			if(dead){
				// If the spider is dead and the animation is over
				// destroy the sucker
				if(!animation.IsPlaying("Death")){
					// this is here because we are using a flocking situation
					if(flock != null){
						flock.KillRat(this);
					}else{
						Destroy(gameObject);
					}
				}
				
			}else if(pos.magnitude < attackDist) {
				// if the spider is close to attack distance
				// increments the attack timer
				timer += Time.deltaTime;
				
				// if the timer has reached attack speed
				// attack;
				if (timer > attackSpeed && !animation.IsPlaying ("Attack")) {
					// Attacks happen at most once every attackSpeed seconds while in range, and
					// never while an attack animation is still playing.
					attack();
					timer = 0;
				}
				
			} else if (pos.magnitude < flockDist) {
				// if the spider is close enough to the player
				// stop moving and idle
				if (!animation.IsPlaying ("Attack")) {
					animation.Play("Idle");
				}
				// Between attackDist and flockDist the spider holds its position instead of
				// pushing into the player.
				rigidbody.velocity = Vector3.zero;
				flocking = false;
				
			}else{
				//if the spider isn't at attack distance,
				// move towards the player
				
				flocking = true;
				
				// Run does not replace an Attack or Death animation that is still playing.
				if(!animation.IsPlaying("Attack") && !animation.IsPlaying("Death")){
					// set the speed to be a little faster
					animation["Run"].speed = 2f;
					
					//play the run animation (looping)
					animation.Play("Run");
				}
				
				// face the player
				TurnTo();
				
				// Add the force - magic number, the same at any frame rate
				Vector3 force = velocity*75/60.0f;
				
				// apply the force
				rigidbody.velocity = (force);
				
				//force the spider to not go up
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);	
			}
		}
		
		
		// flinch check
		// it will subtract the delay until it returns to 0
		// once it's 0 or less, revert back to the original shading
		if (flinchDelay > 0) {
			flinchDelay -= Time.deltaTime;
			if (flinchDelay <= 0) {
				flinchDelay = 0;
				mesh.shader = baseShader;
			}
		}
	}
	#endregion
	
	#region TurnTo - Turns to face the player, or the head of the flock for flocking
	void TurnTo() {
		// a rotation to place the spider in
		Quaternion wantRotate;
		
		// if we are not flocking
		// have the spider just look at the player
		if(flock == null){
			wantRotate = Quaternion.LookRotation(player.transform.position-transform.position);
		} else { // if we are flocking
			// have it look at the head spider
			wantRotate = Quaternion.LookRotation(flock.avgPos-transform.position);
		}
		
		// lerp between the spider's rotation and the rotation we want it to face
        float rotScale = Mathf.Min(1.5f*Time.deltaTime,1);
		// The factor is capped at 1 so a long frame cannot overshoot the target rotation; at 60
		// fps it is about 0.025 per frame.
		Quaternion curRotation = Quaternion.Lerp(transform.rotation, wantRotate, rotScale);
			
		//only rotate on the Y axis
		curRotation.x = 0;
		// Zeroing x and z of the quaternion without renormalising keeps only the yaw part.
		curRotation.z = 0;
		
		// set the rotation
		transform.rotation = curRotation;		
	}
	#endregion
	
	#region ApplyDamage - when the enemy is hit by something
	void ApplyDamage(CombatSystemScript.DamageInfo di) {
		
		// converts the world position into a point on the screen
	    Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);
	    // Viewport coordinates run from 0 to 1, so this lifts the popup by a tenth of the screen
	    // height.
	    screenPos.y += 0.1f;
		
		// instantiates a damage popup above the spider
	    Transform popupInstance = Instantiate(Resources.Load<Transform> ("Damage Popup"), screenPos, Quaternion.identity) as Transform;
		
	    // check to see if it's regular damage or an elemental effect
	    // if it's regular damage, it uses the regular SFX and particles
		if (di.type == CombatSystemScript.damageType.BASIC) {
			
		if(di.isCritical){ // if it's a crit
				
				// crit text color
				popupInstance.GetComponent<DamagePopupScript>().basicColor = Color.yellow;
				
				// particles
			
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);	
			// A critical hit spawns these five bursts in addition to the single burst shown for
			// every normal hit.
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);	
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);	
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);	
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center - transform.forward * 0.5f, transform.rotation);	
			
				
				// critical sound effect
				audio.PlayOneShot(critSFX);
				
			}
			else{
				// regular sound effect
				audio.PlayOneShot(DamageSFX);
			}
			
			// regular damage particles
			Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);
			
		} else if (di.type == CombatSystemScript.damageType.LIGHTNING) { // it's lightning damage
			
			// lightning damage text color
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.lightningColor;
			
		} else if (di.type == CombatSystemScript.damageType.FIRE) { // it's fire damage
			
			// fire damage text color
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.fireColor;
			
		} else if (di.type == CombatSystemScript.damageType.COLD) { // it's cold damage
			
			// cold damage text color
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.coldColor;
			
		}
		
		// do the damage
		health -= di.damage;
		// The popup shows the damage as received, with no scaling or blocking.
		popupInstance.guiText.text = di.damage.ToString();
		
		// flinch
		Flinch();
		
		// if hp is 0 or less o.o
		if (health <= 0) {
			
			// 50% chance to drop loot
			if (Random.Range(0.0f, 1.0f) < 0.5f) {
				Transform foundCoins = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
				foundCoins.GetComponent<CoinsScript>().amount = Random.Range(1,5);
			}
			
			// 10% chance to drop a health globe
			if (Random.Range(0.0f, 1.0f) < 0.1f) {
				Instantiate(Resources.Load<Transform>("Health Globe"), transform.position, Quaternion.identity);
			}
			
			// set hp to 0, turn off the collider and die
			health = 0;
			// The collider is disabled so that later hits do not repeat the death handling or the
			// loot rolls.
			GetComponent<Collider>().enabled = false;
			// The death animation plays at four times speed, which shortens the delay before the
			// spider is removed.
			animation["Death"].speed = 4;
			animation.Play("Death");
			dead = true;
		}
	}
	#endregion
	
	#region Flinch - When there is an indicator that the enemy is being attacked
	void Flinch() {
        // Flinch swaps the shader on the Mesh material, and Update restores baseShader when
        // flinchDelay runs out.
        mesh.shader = Shader.Find ("FX/Flare");    
        flinchDelay = flinchTimer;                             
	}
	#endregion
	
	#region ApplyLifesteal - When the player receives life when hitting this enemy
	void ApplyLifesteal ()
	{
		//play spider effect
		Instantiate(Resources.Load("Spider Lifesteal Effect"), transform.position, transform.rotation);
	}
	#endregion
	
	#region Attack - when the spider is, well, attacking
	/// <summary>
	/// Damage goes to the player as soon as the animation starts, not when the bite lands.
	/// </summary>
	void attack() {
		// attack SFX
		audio.GetComponents<AudioSource>()[1].Play();
		
		// vars the animation, sets it's speed and plays it...not rocket science guys!
		animation["Attack"].speed = 3;
		animation.Play("Attack");
		
		// sends a message over to the PlayerScript's ApplyDamage function which we have set to be private in there
		player.gameObject.SendMessage("ApplyDamage", ratDamage);
	}
	#endregion
	
	#region OnGUI - for showing enemy health
	void OnGUI () {
		// if the spider is alive
		if (!dead){
			
			
			// find where on the world is in the screen
			// WorldToScreenPoint has y going upward, while GUI has y going downward, so the value
			// is flipped on the next line.
			Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
			
			// flips the y axis
			pos.y = Screen.height - (pos.y + 1);
			
			// sets our rect values for the health backings
			Rect backRect = new Rect(pos.x-55, pos.y-85, 60, 30);
			
			// puts the numbers together for display
			string healthStr = health.ToString() + "/" + max_health.ToString();
			
			// create the GUIDisplay
			GUIDisplay guiDisplay = new GUIDisplay();
			
			// create the outlined box
			guiDisplay.DrawOutline(backRect, healthStr, Color.black, Color.white, 10);
			
			// shift the Y axis down to draw below the health numbers
			backRect.y += 25;
			
			// create the bars
			guiDisplay.DrawFloatingHealth(backRect, health, max_health, 110, 6);
			
		}
	}
	#endregion
	
	#region OnMouseOver - This is for making the enemies in the Dev level die
	void OnMouseOver() {
		// A mouse hover kills the spider through its own death, with the loot rolls and the flock
		// clean-up.
		CombatSystemScript.DamageInfo di = new CombatSystemScript.DamageInfo();
		di.damage = health;
		ApplyDamage(di);
	}
	#endregion
	
	#region OnCollisionEnter - Called when a collision occurs
	void OnCollisionEnter(Collision col)
	{
		// check to see if the enemy hits the player
		if (col.gameObject.tag == "Player")
		{
			// get the Player script for their current state
			PlayerScript player = col.gameObject.GetComponent<PlayerScript>();
			
			// check to see if they are charging
			if (player.state == PlayerScript.PlayerState.CHARGING)
			{
				// set a stun duration and activate the stun state
				stunTimer = stunDuration;
				// This restarts the full stun on every contact, so a continuous charge keeps the
				// spider stunned.
				isStunned = true;
				animation.Play ("Idle");
				stunnedParticles.SetActive(true);
			}
		}
	}
	#endregion
	
	#region OnCollisionStay - Called when a sustained collision occurs
	void OnCollisionStay(Collision col)
	{
		// check to see if the enemy hits the player
		if (col.gameObject.tag == "Player")
		{
			// get the Player script for their current state
			PlayerScript player = col.gameObject.GetComponent<PlayerScript>();
			
			// check to see if they are charging
			if (player.state == PlayerScript.PlayerState.CHARGING)
			{
				// set a stun duration and activate the stun state
				stunTimer = stunDuration;
				// Same as the collision-enter case; the stun is refreshed on every frame of
				// contact during a charge.
				isStunned = true;
				animation.Play ("Idle");
				stunnedParticles.SetActive(true);
			}
		}
	}
	#endregion
}
