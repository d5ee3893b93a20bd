using UnityEngine;

/// <summary>
/// Summoner enemy: keeps about 3 units from the player, follows once aggroed, halves normal hits
/// when it is not guarding and re-summons enemies on a cooldown.
/// </summary>
public class Summoner : MonoBehaviour {
	
	#region Public Variables
	
	/// <summary>
	/// Negative means summoning is ready; SummonEnemies checks that this is below 0.
	/// </summary>
	private float SummonTimer;
	private float attackLength;
	
	private bool Summon = false;
	
	private Vector3 CurPos;
	private Quaternion CurRot;
	private float Health;
	private float DeathTimer;
	private bool Dead = false;
	
	private bool Guard = false;
	private float GuardTimer = 0;
	private bool aggro = false;
	
	private float fleeSpeed = 800;
	private float followSpeed = 1400;
	public GameObject SpiderType;
	public GameObject MageType;
	public GameObject FireMageType;
	public GameObject IceMageType;
	public GameObject PlayerRef;
	private int health;
	
	private GameObject CurSpawnType;
	
	public GameObject RessurectEffect;
	
	public float SummonReset = 7;
	public float aggroRange = 11;
	
	public int max_health = 25;
	
	public AudioClip DamageSFX = null;
	public AudioClip BlockSFX = null;
		public AudioClip critSFX = null;

	private float flinchTimer = 0.1f;
	private float flinchDelay = 0.0f;
	private Shader[] baseShader;
	private Material[] childMaterials;
	private int materialCount;
	public GameObject stunnedParticles;
	public bool isStunned;
	public float stunDuration = 1f;
	private float stunTimer = 0f;
	
	public AudioClip SummonSFX = null;
		public AudioClip StaffSFX = null;
	
	#endregion
	
	#region Start - called once before first update
	void Start () {
		// Initialize variables and assign materials according to 
		// the initial rendering colors
		health = max_health;
		SummonTimer = 0;
		PlayerRef = GameObject.FindGameObjectWithTag("Player");
		// These arrays are sized to the child count, but only materialCount entries are filled.
		childMaterials = new Material[transform.childCount];
		baseShader = new Shader[transform.childCount];
		stunnedParticles.SetActive(false);
		
		foreach (Transform child in transform) {
            // The rig and the stun particle children are skipped because they have no renderer
            // material to flash.
            if ((child.gameObject.name != "rig" ) && (child.gameObject.name != "StunnedParticles")){
                childMaterials[materialCount] = child.gameObject.renderer.material;
                baseShader[materialCount] = child.gameObject.renderer.material.shader;
                materialCount++;
            }
        }
	}
	#endregion
	
	#region Update - called once per frame
	void Update () {
		// stun timer check
		// will subtract stun time, if it hits 0, disable the stun
		if (isStunned && stunTimer > 0)
		{
			stunTimer -= Time.deltaTime;
			if (stunTimer <= 0)
			{
				isStunned = false;
				stunnedParticles.SetActive(false);
				stunTimer = 0;
			}
		}
		
		// subtract the timer until the next summoner can be deployed
		SummonTimer -= Time.deltaTime;
		
		// Checking for player distance from the Summoner
		float sqrDistance;
		// Squared distances avoid a square root; the 9 used below means a radius of 3 units.
		sqrDistance = (transform.position - PlayerRef.transform.position).sqrMagnitude;
		
		// once the player comes within aggro range, the Summoner stays aggressive
		if (sqrDistance <= aggroRange * aggroRange) {
			// Aggro only ever turns on, so a player who leaves the range is followed instead of
			// forgotten.
			aggro = true;
		}
		
		if (health > 0 && !isStunned) {
			// count down the guard, return to idle when it's over
			if (Guard) {
				GuardTimer -= Time.deltaTime;
				if (GuardTimer <= 0) {
					if (health > 0) {
						animation.Play("idle");
					}
					Guard = false;
				}
			}
			
			// Summoning (attacking)
			if (Summon) {
				// While the summon animation plays, the summoner faces the spawn point and ignores
				// movement.
				transform.LookAt(CurPos, Vector3.up);
				attackLength -= Time.deltaTime;
				
				// this if makes it so it summons at attack impact point
				if (attackLength <= 0) {
					audio.volume = 1;
					audio.PlayOneShot(StaffSFX);
					// The spawn is renamed to its prefab name so that later name comparisons in
					// SummonEnemies still match it instead of a "(Clone)" name.
					Instantiate(CurSpawnType, CurPos, CurRot).name = CurSpawnType.name;
					SummonTimer = SummonReset;
					Summon = false;
					
					animation.Play("combat_idle");
				}
			} else {
				// The first rule that matches wins: flee within 3 units, follow beyond aggroRange
				// once aggroed, otherwise idle in combat stance.
				if (!Guard && sqrDistance < 9) {
					// the player is too close, Summoner flees
					animation["walk"].speed = 3;
					animation.Play("walk");
					Flee();
				} else if (!Guard && sqrDistance > aggroRange * aggroRange && aggro) {
					// the player got away, Summoner follows
					animation["walk"].speed = 3;
					animation.Play("walk");
					Follow();
				} else if (!Guard) {
					animation.Play("combat_idle");
				}
				
				// Looking at player
				transform.LookAt(new Vector3(PlayerRef.transform.position.x, 0, PlayerRef.transform.position.z));
			}
		}
		
		// flinch check
		// it will subtract the delay until it returns to 0
		// once it's 0 or less, revert back to the original shading
		if (flinchDelay > 0) {
			flinchDelay -= Time.deltaTime;
			if (flinchDelay <= 0) {
				flinchDelay = 0;
				
				// Only the materials collected in Start are restored, in the same order as Flinch
				// changed them.
				for (int i = 0; i < materialCount; i++) {
					childMaterials[i].shader = baseShader[i];
				}
			}
		}
		
		// is the summoner dead & counting down to oblivion!
		if (Dead) {
			// subtract death timer
			DeathTimer -= Time.deltaTime;
			// when it is done spinning around
			if (DeathTimer <= 0) {
				// chance to spawn coins
				if (Random.Range(0.0f, 1.0f) < 0.8f) {
					// Loot is rolled only once, when DeathTimer runs out, because the object is
					// destroyed in the same step.
					Transform foundCoins = Instantiate(Resources.Load<Transform>("Coins"), transform.position, Quaternion.identity) as Transform;
					foundCoins.GetComponent<CoinsScript>().amount = Random.Range(15,30);
				}
				
				// chance to spawn health globe
				if (Random.Range(0.0f, 1.0f) < 0.3f) {
					Instantiate(Resources.Load<Transform> ("Health Globe"), transform.position, Quaternion.identity);
				}
				
				Destroy(gameObject);
			}
		}
		
	}
	#endregion
	
	#region Follow - Moves towards the player
	void Follow() {
		Vector3 dirToPlayer = (PlayerRef.transform.position - transform.position).normalized;
		// Force is scaled by frame time and added each frame, so speed builds up through the
		// rigidbody and its drag.
		transform.rigidbody.AddForce(dirToPlayer*followSpeed*Time.deltaTime);
	}
	#endregion
	
	#region Flee - Moves away from the player
	void Flee() {
		// find the direction away from the player
		Vector3 fleeDest = (transform.position - PlayerRef.transform.position).normalized;
		
		// move towards the flee destination
		transform.rigidbody.AddForce(fleeDest * fleeSpeed * Time.deltaTime);
	}
	#endregion
	
	#region SummonEnemies - Creates instances of the enemies passed as parameters (type)
	/// <summary>
	/// Called with the dead enemy's object. Its name picks the prefab and its position picks the
	/// spawn point; names that match none of them keep the previous CurSpawnType.
	/// </summary>
	void SummonEnemies(GameObject type) {
		// If the Summoner is not on Cool Down, nor still summoning the last one
		if(SummonTimer < 0 && !Summon){
			// Check to make sure it is alive
			if (health > 0) {
				animation.Play("attack1");
			}
			
			// makes the attack length equal to the animation lenth
			attackLength = (animation.GetClip("attack1").length);
			Summon = true;
			
			// Spawn position and enemy determins type of enemy summoned
			if(type.name == SpiderType.name){
				CurSpawnType = SpiderType;
				// Spiders respawn at their flock's StartPosition rather than where they died.
				CurPos = type.GetComponent<Flocking>().StartPosition;
				CurRot = type.transform.rotation;
			}
			else if(type.name == MageType.name){
				CurSpawnType = MageType;
				CurPos = type.transform.position;
				CurRot = type.transform.rotation;
			}else if(type.name == IceMageType.name){
				CurSpawnType = IceMageType;
				CurPos = type.transform.position;
				CurRot = type.transform.rotation;
			}else if(type.name == FireMageType.name){
				CurSpawnType = FireMageType;
				CurPos = type.transform.position;
				CurRot = type.transform.rotation;
			}
			
			// Ressurect effect at the enemy die spot
			GameObject RessurectEffectInst = Instantiate(RessurectEffect, CurPos, Quaternion.Euler(-90,0,0)) as GameObject;
			
			// start summon effect ... sigh.. she spends *all* day on that staff...
			RessurectEffectInst.GetComponent<SummonEffect>().StartResurrect(transform.position);
			
			// Summon SFX
			audio.PlayOneShot(SummonSFX);
		}
	}

	#endregion
	
	#region ApplyDamage - For when the enemy is hit
	void ApplyDamage(CombatSystemScript.DamageInfo di) {
		// translate the world position of the Summoner to it's screen space position.

	    Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);
	   screenPos.y += 0.1f;
		
		// Instantiate a damage popup from that position.
	    Transform popupInstance = Instantiate(Resources.Load<Transform> ("Damage Popup"), screenPos, Quaternion.identity) as Transform;
		
		bool blocked = false;
		
		// same as the spider, here we check the damage type for appropriate effects and color coded damage popups
		if(di.type == CombatSystemScript.damageType.BASIC) {
			//if it is not currently guarding
			if(!Guard && !isStunned){ //its blocked, take half damage
				// Blocking applies when the summoner is neither guarding nor stunned; integer
				// division rounds odd damage down, so 5 becomes 2 and 1 becomes 0.
				di.damage = di.damage/2;
				audio.volume = 0.2f;
				audio.PlayOneShot(BlockSFX);
				blocked = true;
			}else{ //it takes full damage
				Instantiate(Resources.Load ("Blood Effect"), collider.bounds.center + transform.forward * 0.5f, transform.rotation);
			}
			
			
			// play a different sound for crits (and a different color scheme for the damage popup
			if(di.isCritical){
				popupInstance.GetComponent<DamagePopupScript>().basicColor = Color.yellow;
				audio.PlayOneShot(critSFX);
			}
			else{
				audio.PlayOneShot(DamageSFX);
			}
			
		} else if (di.type == CombatSystemScript.damageType.LIGHTNING) {
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.lightningColor;
			
		} else if (di.type == CombatSystemScript.damageType.FIRE) {
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.fireColor;
			
		} else if (di.type == CombatSystemScript.damageType.COLD) {
			popupInstance.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.coldColor;
		}	
			
		Flinch();
		
		// modify the health and show the float text over the Summoner's head.
		health -= di.damage;
		popupInstance.guiText.text = di.damage.ToString();
		
		if(blocked){
			popupInstance.guiText.text += " (BLOCKED)";
		}
		
		// if the summoner is dead
		if (health <= 0) {
			// If the enemy was already dead...don't play that animation again....you beat a dead mage...
			if (!Dead) {
				// set the summoner to dead, time its death timer to the animation legth / 2
				Dead = true;
				// Dividing by 1.9 at speed 2 ends the timer just after the sped-up clip finishes,
				// so loot drops after the animation.
				DeathTimer = (animation.GetClip("death").length)/1.9f;
				animation["death"].speed = 2;
				animation.Play("death");
				audio.Play();
			}
		} else if(!Guard) { //the enemy should not currently be guarding, but it should guard if it isn't
			Guard = true;
			animation.Play("block_hit");
			GuardTimer = (animation["block_hit"].length); //guard timer = animation length, so guarding exits at correct time
		}
	}
	#endregion
	
	#region Flinch - Indicates that the Summoner is being hit by the player
	void Flinch() {
		// when hit change all the materials to the flare shader
        for (int i = 0; i < materialCount; i++) {
            // Shader.Find runs once per material on every hit.
            childMaterials[i].shader = Shader.Find ("FX/Flare");    
            
        }
        flinchDelay = flinchTimer;       

	}
	#endregion
	
	#region ApplyLifesteal - Lets the player know they are gaining hp
	void ApplyLifesteal ()
	{
		//play summoner lifesteal effect
		Instantiate(Resources.Load("Summoner Lifesteal Effect"), transform.position, transform.rotation);
	}
	#endregion
	
	#region OnGUI - For updating the health bar
	void OnGUI () {
		if (health > 0){
		Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
		pos.y = Screen.height - (pos.y + 1);
		
		Rect backRect = new Rect(pos.x-55, pos.y-85, 70, 30);
		
		string healthStr = health.ToString() + "/" + max_health.ToString();
		
		GUIDisplay guiDisplay = new GUIDisplay();
		guiDisplay.DrawOutline(backRect, healthStr, Color.black, Color.white, 13);
		backRect.y += 25;
		guiDisplay.DrawFloatingHealth(backRect, health, max_health, 110, 6);

		}	
	}
	#endregion
	
	#region OnCollisionEnter - For when the player enters collision, stun
	void OnCollisionEnter(Collision col) {
		//check to see if it's the player
		if (col.gameObject.tag == "Player") {
			// captures the player script
			PlayerScript player = col.gameObject.GetComponent<PlayerScript>();
			//check for the player's charging state
			if (player.state == PlayerScript.PlayerState.CHARGING) {
				// setup the stun timer and activate the stunned state
				stunTimer = stunDuration;
				// A charge stuns the summoner, and while stunned it cannot block.
				isStunned = true;
				animation.Play ("idle");
				stunnedParticles.SetActive(true);
			}
		}
	}
	#endregion
	
	#region OnCollisionStay - For when the player is bumping into the enemy, stun
	void OnCollisionStay(Collision col) {
		// Check for player collision
		if (col.gameObject.tag == "Player") {
			// check player's state
			PlayerScript player = col.gameObject.GetComponent<PlayerScript>();
			// check for connected charge
			if (player.state == PlayerScript.PlayerState.CHARGING) {
				// stun!
				stunTimer = stunDuration;
				isStunned = true;
				animation.Play ("idle");
				stunnedParticles.SetActive(true);
			}
		}
	}
	#endregion
}
