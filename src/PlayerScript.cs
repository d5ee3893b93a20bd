/*
 * Drives the player character. Each frame it reads input, runs a small state machine and moves the
 * rigidbody. It resolves melee hits and their random on-hit effects, takes damage and healing,
 * applies flask upgrades, and draws the HUD. Update runs the steps in a fixed order: weapon trail,
 * force decay, state read from the Animator (except while charging or dodging), cooldowns, input,
 * dodge spin, movement and slow. Other objects reach the player through SendMessage calls such as
 * ApplyDamage, and through public fields such as Slowed. OnGUI lays out the HUD on a 1024x768
 * canvas and scales it to the real screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The component needs an Animator, a rigidbody and at least six AudioSource components, because
/// indices 2, 3 and 5 are played. Start also expects scene objects named ElectricitySword,
/// FireSword 2, Box001 and X-WeaponTrail, and a direct child named Object005.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// ProcessAnimation rebuilds IDLE, RUNNING, ATTACKING and INTERACTING from the Animator every
    /// frame. CHARGING ends only in HandleCooldowns or OnCollisionEnter, and DODGING ends only in
    /// Dodge, because ProcessAnimation is skipped in those two states.
    /// </summary>
    public enum PlayerState { IDLE, RUNNING, ATTACKING, CHARGING, DODGING, INTERACTING }

    public enum SFX_ID { AMBIENCE, WATER_DROP, ATTACK, GOT_HIT, FOOTSTEPS, DODGED, CHARGE}

    /// <summary>
    /// OnGUI divides the screen size by this reference size to get the scale. For example,
    /// 1920x1080 gives x = 1.875 and y = 1.40625.
    /// </summary>
    private readonly float ORIGINAL_HEIGHT = 768.0f;
    private readonly float ORIGINAL_WIDTH = 1024.0f;

    /// <summary>
    /// The proc timers climb back up to this cap. RollIceShards fires only when its timer equals
    /// the cap exactly, so at least 0.3 s must pass between volleys.
    /// </summary>
    public static readonly float INTERNAL_COOLDOWN = 0.3f;
    /// <summary>
    /// The number of seconds OnGUI shows the flask pickup banner.
    /// </summary>
    public static readonly float POPUP_COOLDOWN = 2.5f;

    /// <summary>
    /// Used as a Lerp factor multiplied by deltaTime. At 60 fps, 15/60 = 0.25, so each frame turns
    /// the player a quarter of the remaining angle.
    /// </summary>
    public float turnSmoothing = 15f;
    public float speedDampTime = 0.1f;

    /// <summary>
    /// Dodges add to this extra velocity, and Update decays it toward zero. UpdateMovement adds it
    /// to the input direction before scaling by currentSpeed.
    /// </summary>
    public Vector3 forceVelocity = Vector3.zero;

    public float forceScalar = 1.0f;

    /// <summary>
    /// Random.Range with int arguments excludes the maximum. With 2 and 4, a hit deals 2 or 3 base
    /// damage.
    /// </summary>
    public int damageMin = 2;
    public int damageMax = 4;

    /// <summary>
    /// Sets the Animator speed while the attack state plays. It also speeds up the weapon trail
    /// countdown in TrailStuff.
    /// </summary>
    public float attack_speed = 1.0f;
    /// <summary>
    /// Distance is measured on the XZ plane only, so height differences are ignored.
    /// </summary>
    public float meleeRange = 2.0f;

    /// <summary>
    /// Compared against a roll from 0 to 1. The critical multiplier result is truncated to int: 3 ×
    /// 2.0 = 6, and 3 × 2.5 = 7.5 becomes 7.
    /// </summary>
    public float criticalChance = 0.10f;
    public float criticalDamage = 2.0f;

    public float knockback = 1.0f;

    public int maxHealth = 20;
    /// <summary>
    /// The final velocity is direction × movementSpeed × multiplier × fixedDeltaTime. With a 0.02
    /// fixed step, 225 gives 4.5 units per second at a multiplier of 1.
    /// </summary>
    float movementSpeed = 225.0f;

    public float baseSpeedMultiplier = 1.0f;

    /// <summary>
    /// Dodge spins the player while this is above 0.2. Starting a dodge sets it to 0.5, so the spin
    /// lasts about 0.3 s.
    /// </summary>
    float dodgeTimer = 0.4f;

    /// <summary>
    /// A charge sets abilityTimer to abilityCooldown (5). The charge ends once the timer falls
    /// below 5 - 0.5 = 4.5, so it lasts 0.5 s and leaves 4.5 s of cooldown.
    /// </summary>
    public float abilityCooldown = 5.0f;
    public float abilityDuration = 0.5f;
    /// <summary>
    /// While charging, this replaces baseSpeedMultiplier, giving 225 × 5 = 1125 before the
    /// fixed-step factor.
    /// </summary>
    public float chargeSpeedMultipler = 5.0f;
    /// <summary>
    /// The proc chance is this value times the stack count. At 4 stacks, 0.25 × 4 = 1, so it always
    /// procs.
    /// </summary>
    float chainLightningChance = 0.25f;
    float chainLightningTimer = INTERNAL_COOLDOWN;

    float iceShardsChance = 0.25f;
    float iceShardTimer = INTERNAL_COOLDOWN;

    float fireBreathChance = 0.25f;
    float fireBreathTimer = INTERNAL_COOLDOWN;

    float lifeStealChance = 0.25f;

    /// <summary>
    /// The burn chance per stack. Five stacks reach a probability of 1.
    /// </summary>
    float fireSwordChance = 0.2f;

    /// <summary>
    /// The number of seconds between life-regen heals. Each heal restores lifeRegenStacks health.
    /// </summary>
    float lifeRegenCooldown = 6.0f;

    /// <summary>
    /// The text and colour of the centre banner. OnGUI draws it while flaskPopupTimer is above
    /// zero.
    /// </summary>
    string flaskPopupText = string.Empty;
    string flaskInfoText = string.Empty;
    Color flaskPopupColor = Color.black;
    float flaskPopupTimer;

    public bool isDead = false;

    /// <summary>
    /// How long the flare shader stays on after a hit. flinchDelay counts it down, and
    /// HandleCooldowns then restores baseShader.
    /// </summary>
    float flinchTimer = 0.1f;
    float flinchDelay;
    /// <summary>
    /// Start captures these from the child Object005. Flinch and SlowedFunc swap the shader, and
    /// both restore this one.
    /// </summary>
    Shader baseShader;
    Material baseMaterial;

    /// <summary>
    /// Index 0 holds the electricity effect and index 1 the fire effect. AddFlaskToHUD relies on
    /// this order when it turns them on.
    /// </summary>
    ArrayList swordEffects;

    /// <summary>
    /// Holds one HUD line per flask kind. AddFlaskToHUD uses the current count to stack each new
    /// line higher.
    /// </summary>
    Dictionary<FlaskController.Flask, GUIText> flaskHUD;

    /// <summary>
    /// Recomputed in every OnGUI call from the current screen size.
    /// </summary>
    Vector3 uiScale;

    /// <summary>
    /// ProcessInput sets these only in IDLE, RUNNING or ATTACKING. While dodging, UpdateMovement
    /// keeps using the last values read.
    /// </summary>
    float horizontalInput;
    float verticalInput;

    public PlayerState state;
    Animator anim;

    GameObject[] nearbyEnemies;
    /// <summary>
    /// A scratch list that Attack fills and then clears at its end.
    /// </summary>
    ArrayList enemiesInRange;

    GameObject[] nearby_chests;
    ArrayList chests;

    GameObject[] nearbyInteractableObjects;
    ArrayList interactableObjectsInRange;

    int damageFlaskCount = 0;
    int attackSpeedFlaskCount = 0;
    int criticalChanceFlaskCount = 0;
    int criticalDamageFlaskCount = 0;
    public int health;
    int maxHealthFlaskCount = 0;
    public int gold;
    int movementSpeedFlaskCount = 0;

    /// <summary>
    /// Counts down from abilityCooldown to 0. The charge ability can be used only at 0.
    /// </summary>
    float abilityTimer = 0.0f;

    public int chainLightningStacks = 0;
    public int iceShardStacks = 0;
    public int fireBreathStacks = 0;
    public int lifeStealStacks = 0;
    public int fireSwordStacks = 0;
    /// <summary>
    /// Truncated to int when healing. A value of 2.0 heals 2 every cycle.
    /// </summary>
    public float lifeRegenStacks = 0;
    /// <summary>
    /// Grows every frame, even at full health. After the player has been at full health for over 6
    /// s, the next frame below max heals immediately.
    /// </summary>
    float lifeRegenDelay = 0f;
    public float lightningRingStacks = 0.0f;

    float currentSpeed = 0.0f;

    public AudioClip DamageClip;
    public AudioClip charge_sound;
    public AudioClip charge_stop;

    Texture2D goldCoinTexture;
    Texture2D crossedSwordsTexture;

    /// <summary>
    /// Attack sets OnTrail and loads TrailTimer from TrailReset. TrailStuff counts the timer down
    /// and then sets OffTrail, which hides the trail. OffTrail starts true, so the trail is hidden
    /// on the first frame.
    /// </summary>
    public bool OnTrail = false;
    public bool OffTrail = true;
    float TrailTimer;
    public float TrailReset;

    public AnimatorStateInfo animState;

    /// <summary>
    /// GainHealth sets this to 2 s. OnGUI passes half of it (1 down to 0) to the gained-health
    /// overlay.
    /// </summary>
    float gainedHealthTimer;

    GameObject WeaponTrailObj;
    GameObject SwordRef;

    /// <summary>
    /// Set from outside through this public field. SlowedFunc times the effect with SlowTime, which
    /// restarts from SlowReset each time, and UpdateMovement scales velocity by 0.3 while it is
    /// set.
    /// </summary>
    public bool Slowed;
    public float SlowReset;
    float SlowTime = 3.0f;

    public AudioClip obtained;
    public AudioClip special_flask_audio;

    public AudioClip IceBreakClip;
    public AudioClip FreezeClip;

    public AudioClip IceShardSFX;

    void Start()
    {

        // Loaded by name from a Resources folder. OnGUI uses them as the gold and ability icons.
        goldCoinTexture = Resources.Load<Texture2D>("goldCoinGUI");
        crossedSwordsTexture = Resources.Load<Texture2D>("swordsIcon");

        anim = GetComponent<Animator>();

        enemiesInRange = new ArrayList();

        // The player starts at full health, and the speed is computed from the base multiplier.
        health = maxHealth;
        currentSpeed = movementSpeed * baseSpeedMultiplier;

        flaskHUD = new Dictionary<FlaskController.Flask, GUIText>();

        // Snaps the player to a fixed height of 0.55 and keeps the spawn X and Z.
        transform.position = new Vector3(transform.position.x, 0.55f, transform.position.z);

        // The add order sets the indices used by AddFlaskToHUD: 0 for electricity and 1 for fire.
        // Both effects stay hidden until the matching flask is picked up.
        swordEffects = new ArrayList();
        swordEffects.Add(GameObject.Find("ElectricitySword"));
        swordEffects.Add(GameObject.Find("FireSword 2"));

        (swordEffects[0] as GameObject).SetActive(false);
        (swordEffects[1] as GameObject).SetActive(false);

        // Only direct children are searched. If several are named Object005, the last one wins,
        // and baseMaterial must be found before baseShader is read below.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name == "Object005")
            {
                baseMaterial = child.gameObject.renderer.material;
            }
        }

        baseShader = baseMaterial.shader;

        SwordRef = GameObject.Find("Box001");

        WeaponTrailObj = GameObject.Find("X-WeaponTrail");

        // The trail starts inactive. Attack turns it back on.
        WeaponTrailObj.GetComponent<Xft.XWeaponTrail>().Deactivate();
        WeaponTrailObj.SetActive(false);

        // SlowedFunc tests SlowTime == SlowReset to play the freeze sound once, so the two must
        // start equal.
        SlowTime = SlowReset;

        // Passes the loaded scene name to SceneManager.SetLevel.
        SceneManager.SetLevel(Application.loadedLevelName);
    }

    void Update()
    {
        // A dead player stops all per-frame logic. ApplyDamage and OnGUI still run because they
        // are not driven from Update.
        if (!isDead)
        {
            TrailStuff();
            // Update the velocities with the slow fall-off
            forceVelocity = Vector3.Lerp(forceVelocity, Vector3.zero, Time.deltaTime * forceScalar);

            // Skipped in these states so the Animator state cannot overwrite CHARGING or DODGING.
            if (state != PlayerState.CHARGING && state != PlayerState.DODGING)
            {
                ProcessAnimation();
            }

            // Must run before the input check, because it can end CHARGING and let input back in
            // on the same frame.
            HandleCooldowns();

            // INTERACTING and CHARGING block all input until the Animator or the charge timer
            // returns the player to IDLE.
            if (state == PlayerState.IDLE || state == PlayerState.RUNNING || state == PlayerState.ATTACKING)
            {
                ProcessInput();
            }

            if (state == PlayerState.DODGING)
            {
                Dodge();
            }

            // Velocity is not rewritten on attack frames, so the player is not steered mid-swing.
            if (state != PlayerState.ATTACKING)
            {
                UpdateMovement(horizontalInput, verticalInput);
            }

            SlowedFunc();
        }
    }

    void ProcessInput()
    {
        // Zeroes stored input while attacking, so no old direction carries over into the frame the
        // attack ends.
        if (state == PlayerState.ATTACKING || state == PlayerState.DODGING)
        {
            horizontalInput = verticalInput = 0.0f;
        }
        else
        {
            horizontalInput = Input.GetAxisRaw("Horizontal");
            verticalInput = Input.GetAxisRaw("Vertical");
        }

        // Only one action can start per frame. Attack wins over interact, interact over dodge, and
        // dodge over ability.
        if (Input.GetButtonDown("Attack") && state != PlayerState.ATTACKING)
        {
            Attack();
        }
        else if (Input.GetButtonDown("Interact") && state != PlayerState.ATTACKING)
        {
            Interact();
        }
        else if (Input.GetButtonDown("Dodge"))
        {
            // The sixth AudioSource on the object is the dodge sound.
            GetComponents<AudioSource>()[5].Play();

            // Axes are negated to match the movement convention in UpdateMovement. With no input,
            // the dodge pushes the player backward from where it faces.
            Vector3 forceVector = new Vector3(-Input.GetAxis("Horizontal"), 0, -Input.GetAxis("Vertical"));
            if (forceVector == Vector3.zero) forceVector = -transform.forward;

            // A dodge adds 7 to the force velocity. With currentSpeed 225 and a 0.02 step, that is
            // about 31.5 units per second of extra speed, which then decays. Repeated dodges add
            // up.
            AddForceVelocity(forceVector * 7.0f);
            state = PlayerState.DODGING;
            dodgeTimer = 0.5f;
        }
        else if (Input.GetButtonDown("Ability") && abilityTimer <= 0.0f)
        {
            // Forces the run blend on while charging, because ProcessAnimation is skipped in
            // CHARGING.
            anim.SetFloat("Speed", 1.0f);
            AbilityCharge();
        }
    }

    void ProcessAnimation()
    {
        // Reads layer 0 and compares full-path hashes such as Base Layer.Attack.
        animState = anim.GetCurrentAnimatorStateInfo(0);
        if (animState.nameHash == Animator.StringToHash("Base Layer.Interact"))
        {
            state = PlayerState.INTERACTING;
        }
        else if (animState.nameHash == Animator.StringToHash("Base Layer.Attack"))
        {
            anim.speed = attack_speed;
            state = PlayerState.ATTACKING;
        }
        else
        {
            // Any other Animator state returns to IDLE with normal playback speed and clears the
            // Interact flag. RUNNING is restored below if there is input.
            state = PlayerState.IDLE;
            anim.speed = 1.0f;
            anim.SetBool("Interact", false);
        }

        // If there is some axis input...
        if (horizontalInput != 0 || verticalInput != 0)
        {
            // ... set the players rotation and set the speed parameter to 1.
            if (state == PlayerState.RUNNING || state == PlayerState.IDLE)
            {
                // Turns only when not attacking or interacting, so a swing keeps its facing.
                Rotate(horizontalInput, verticalInput);

                anim.SetFloat("Speed", 1.0f, speedDampTime, Time.deltaTime);
                state = PlayerState.RUNNING;
            }
        }
        else if (state != PlayerState.ATTACKING && state != PlayerState.INTERACTING)
        {
            // Otherwise set the speed parameter to 0.
            anim.SetFloat("Speed", 0f);
            state = PlayerState.IDLE;
        }
    }

    void HandleCooldowns()
    {
        // Counts the flinch down. At zero it puts back the shader saved in Start.
        if (flinchDelay > 0)
        {
            flinchDelay -= Time.deltaTime;
            if (flinchDelay <= 0)
            {
                flinchDelay = 0;
                baseMaterial.shader = baseShader;
            }
        }

        // Life Regen.
        lifeRegenDelay += Time.deltaTime;
        // Heals only if at least one regen stack exists and health is below max. With 2 stacks,
        // the player gains 2 health every 6 s while hurt.
        if (lifeRegenDelay >= lifeRegenCooldown && lifeRegenStacks > 0 && health < maxHealth)
        {
            lifeRegenDelay = 0;
            GainHealth((int)lifeRegenStacks);
        }

        // Clamped at 0, so OnGUI's cooldown bar never goes past full.
        abilityTimer = Mathf.Max(0.0f, abilityTimer - Time.deltaTime);
        // Ends the charge 0.5 s after it began and restores normal speed, including any later
        // speed flasks.
        if (state == PlayerState.CHARGING && abilityTimer < abilityCooldown - abilityDuration)
        {
            state = PlayerState.IDLE;
            currentSpeed = movementSpeed * baseSpeedMultiplier;
        }

        // Each proc timer climbs back to INTERNAL_COOLDOWN and stops there exactly.
        chainLightningTimer = Mathf.Min(chainLightningTimer + Time.deltaTime, INTERNAL_COOLDOWN);
        fireBreathTimer = Mathf.Min(fireBreathTimer + Time.deltaTime, INTERNAL_COOLDOWN);
        iceShardTimer = Mathf.Min(iceShardTimer + Time.deltaTime, INTERNAL_COOLDOWN);

        // Both popup timers count down and are clamped at 0.
        flaskPopupTimer = Mathf.Max(flaskPopupTimer -= Time.deltaTime, 0);
        gainedHealthTimer = Mathf.Max(gainedHealthTimer - Time.deltaTime, 0);
    }

    void Dodge()
    {
        if (dodgeTimer > 0.2f)
        {
            // Spins about the local X axis at 720 / 1.5 = 480 degrees per second, about 144
            // degrees over the 0.3 s spin.
            transform.Rotate((720 * Time.deltaTime) / (1.5f), 0, 0);
            dodgeTimer -= Time.deltaTime;
        }
        else
        {
            // Clears the x and z components of the rotation and keeps y and w. It then resets the
            // timer for the next dodge.
            transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
            state = PlayerState.IDLE;
            dodgeTimer = 0.5f;
        }
    }

    void AbilityCharge()
    {
        // The charge sets the full cooldown and the boosted speed. The parented effect follows the
        // player.
        audio.PlayOneShot(charge_sound);
        state = PlayerState.CHARGING;
        abilityTimer = abilityCooldown;
        currentSpeed = movementSpeed * chargeSpeedMultipler;

        GameObject chargeEffect = Instantiate(Resources.Load<GameObject>("Player Charge Effect"), transform.position, Quaternion.identity) as GameObject;
        chargeEffect.transform.parent = transform;
    }

    void UpdateMovement(float h, float v)
    {
        // Negated axes match the negation in Rotate and the dodge direction.
        Vector3 trueMovement = new Vector3(-h, 0, -v);
        
        // A charge with no stick input moves straight ahead along the current facing.
        if (state == PlayerState.CHARGING && trueMovement == Vector3.zero)
        {
            trueMovement = transform.forward;
        }

        // Worked example: input (1,0) with speed 225 and a 0.02 step gives velocity (-4.5,0,0), or
        // (-1.35,0,0) while slowed.
        if (Slowed == true)
            rigidbody.velocity = ((trueMovement) + forceVelocity) * currentSpeed * Time.fixedDeltaTime * 0.3f;
        else
            rigidbody.velocity = ((trueMovement) + forceVelocity) * currentSpeed * Time.fixedDeltaTime;
    }

    void Rotate(float horizontal, float vertical)
    {

        Vector3 targetDirection = new Vector3(-horizontal, 0.0f, -vertical);
        Quaternion targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
        // Applied only for non-zero input. Quaternion.LookRotation has no defined direction for a
        // zero vector.
        Quaternion newRotation = Quaternion.Lerp(transform.rotation, targetRotation, turnSmoothing * Time.deltaTime);

        if (targetDirection != Vector3.zero)
            transform.rotation = newRotation;
    }

    void Attack()
    {
        anim.SetTrigger("Attack");
        // The third AudioSource on the object is the swing sound.
        GetComponents<AudioSource>()[2].Play();
        OnTrail = true;
        TrailTimer = TrailReset;
        WeaponTrailObj.SetActive(true);
        WeaponTrailObj.GetComponent<Xft.XWeaponTrail>().Activate();

        // Positions are compared on the XZ plane, so meleeRange ignores height.
        Vector2 playerPositionYCut = new Vector2(transform.position.x, transform.position.z);

        state = PlayerState.ATTACKING;
        // Every object tagged Enemy is checked. A target must be in front and within meleeRange.
        nearbyEnemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in nearbyEnemies)
        {
            Vector2 enemyPositionYCut = new Vector2(enemy.transform.position.x, enemy.transform.position.z);
            if (IsInFront(enemy) && Vector2.Distance(playerPositionYCut, enemyPositionYCut) <= meleeRange)
            {
                enemiesInRange.Add(enemy);
            }
        }

        // Each target gets its own damage roll, so critical hits are independent. The procs roll
        // after the damage message, using that target's damage info.
        foreach (GameObject enemy in enemiesInRange)
        {
            CombatSystemScript.DamageInfo di = GenerateDamageInfo();
            enemy.SendMessage("ApplyDamage", di);

            RollChainLightning(enemy);
            RollLifeSteal(di, enemy);
            RollFireSword(di, enemy);
            RollIceShards(di, enemy);
        }
        // Cleared so the next swing starts from an empty list.
        enemiesInRange.Clear();
    }

    CombatSystemScript.DamageInfo GenerateDamageInfo()
    {
        CombatSystemScript.DamageInfo di = new CombatSystemScript.DamageInfo();
        di.type = CombatSystemScript.damageType.BASIC;
        di.isCritical = false;
        di.knockback = knockback;

        // The upper bound is exclusive for ints, so Range(2,4) gives 2 or 3.
        int damage = UnityEngine.Random.Range(damageMin, damageMax);
        if (UnityEngine.Random.Range(0.0f, 1.0f) < criticalChance)
        {
            // The multiplied damage is truncated, for example 3 × 2.5 = 7.5 becomes 7.
            damage = (int)(damage * criticalDamage);
            di.isCritical = true;
        }
        di.damage = damage;

        return di;
    }

    void RollChainLightning(GameObject enemy)
    {
        // The chance is 0.25 × stacks. Enemies that already carry a HitByLightning component are
        // skipped.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < chainLightningChance * chainLightningStacks && enemy.GetComponent<HitByLightning>() == null)
        {
            GameObject cln = Instantiate(Resources.Load("Chain Lightning"), enemy.collider.bounds.center, Quaternion.identity) as GameObject;
            // Lightning damage is rolled separately from the hit. The third argument is 10 plus
            // the stack count.
            cln.GetComponent<ChainLightningScript>().StartLightning(enemy, UnityEngine.Random.Range(damageMin, damageMax), 10 + chainLightningStacks);
            chainLightningTimer = 0.0f;
        }
    }

    void RollLifeSteal(CombatSystemScript.DamageInfo di, GameObject enemy)
    {
        // Objects named exactly WoodCrate or Barrel never trigger lifesteal.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < lifeStealChance * lifeStealStacks && enemy.name != "WoodCrate" && enemy.name != "Barrel")
        {
            // Heals half the hit, truncated: 3 damage heals 1, and 1 damage heals 0 but still
            // shows a popup.
            GainHealth((int)(di.damage * 0.5f));
            enemy.SendMessage("ApplyLifesteal");
        }
    }

    /// <summary>
    /// Called from ApplyDamage with freshly generated damage info, so it rolls when the player is
    /// hit, not when the player attacks.
    /// </summary>
    void RollFireBreath(CombatSystemScript.DamageInfo di)
    {
        if (UnityEngine.Random.Range(0.0f, 1.0f) < fireBreathChance * fireBreathStacks)
        {
            GameObject fb = Instantiate(Resources.Load("Flame Breath"), transform.position, transform.rotation) as GameObject;
            fb.GetComponent<FlameBreathScript>().StartFireBreath(this.gameObject, di);
            fireBreathTimer = 0.0f;
        }
    }

    void RollFireSword(CombatSystemScript.DamageInfo di, GameObject enemy)
    {
        // Skips enemies that already have Burning, so burns do not stack on one target.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < fireSwordChance * fireSwordStacks && enemy.GetComponent<Burning>() == null)
        {
            enemy.AddComponent<Burning>();
            // Integer math: a hit of 5 gives 5 / 2 = 2, times the stack count.
            enemy.GetComponent<Burning>().StartBurning((di.damage / 2) * fireSwordStacks);
        }
    }

    void RollIceShards(CombatSystemScript.DamageInfo di, GameObject enemy)
    {
        // Requires the timer to be back at the cap, which Mathf.Min sets exactly once 0.3 s have
        // passed.
        if (iceShardTimer == INTERNAL_COOLDOWN && UnityEngine.Random.Range(0.0f, 1.0f) < iceShardsChance * iceShardStacks)
        {
            // Eight shards spawn at 45-degree steps around the player, each with half the hit's
            // damage. The four diagonals use halved sums, so their offset and direction are about
            // 0.71 units long rather than 1. Each shard receives the player's tag.
            GameObject fb = Instantiate(Resources.Load("Ice Shard"), transform.position + transform.forward, transform.rotation) as GameObject;
            fb.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, transform.forward, gameObject.tag);
            GameObject fb2 = Instantiate(Resources.Load("Ice Shard"), transform.position + (transform.forward + transform.right) / 2, transform.rotation) as GameObject;
            fb2.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, (transform.forward + transform.right) / 2, gameObject.tag);
            GameObject fb3 = Instantiate(Resources.Load("Ice Shard"), transform.position + transform.right, transform.rotation) as GameObject;
            fb3.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, transform.right, gameObject.tag);
            GameObject fb4 = Instantiate(Resources.Load("Ice Shard"), transform.position + (transform.right + -transform.forward) / 2, transform.rotation) as GameObject;
            fb4.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, (transform.right + -transform.forward) / 2, gameObject.tag);
            GameObject fb5 = Instantiate(Resources.Load("Ice Shard"), transform.position + -transform.forward, transform.rotation) as GameObject;
            fb5.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, -transform.forward, gameObject.tag);
            GameObject fb6 = Instantiate(Resources.Load("Ice Shard"), transform.position + (-transform.forward + -transform.right) / 2, transform.rotation) as GameObject;
            fb6.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, (-transform.forward + -transform.right) / 2, gameObject.tag);
            GameObject fb7 = Instantiate(Resources.Load("Ice Shard"), transform.position + -transform.right, transform.rotation) as GameObject;
            fb7.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, -transform.right, gameObject.tag);
            GameObject fb8 = Instantiate(Resources.Load("Ice Shard"), transform.position + (-transform.right + transform.forward) / 2, transform.rotation) as GameObject;
            fb8.GetComponent<IceShardScript>().SpawnIceShard(di.damage / 2, (-transform.right + transform.forward) / 2, gameObject.tag);
            iceShardTimer = 0.0f;
            audio.PlayOneShot(IceShardSFX);
        }
    }

    void Interact()
    {
        anim.SetTrigger("Interact");
        state = PlayerState.INTERACTING;
        // Among tagged Interactable objects, only the first found that is in front and within 2
        // units receives the message. This test uses full 3D distance, unlike Attack.
        nearbyInteractableObjects = GameObject.FindGameObjectsWithTag("Interactable");
        foreach (GameObject interactableObject in nearbyInteractableObjects)
        {
            if (IsInFront(interactableObject))
            {
                if ((transform.position - interactableObject.transform.position).sqrMagnitude < (2.0f * 2.0f))
                {
                    interactableObject.SendMessage("Interact");
                    break;
                }
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Ramming an enemy that has a rigidbody ends the charge early. The ability cooldown keeps
        // running.
        if (state == PlayerState.CHARGING && other.gameObject.tag == "Enemy" && other.gameObject.rigidbody != null)
        {
            audio.PlayOneShot(charge_stop);
            // The push is not normalised, so enemies whose centres are farther away are pushed
            // harder.
            other.gameObject.rigidbody.AddForce((other.transform.position - transform.position) * 2000);
            state = PlayerState.IDLE;
            currentSpeed = movementSpeed * baseSpeedMultiplier;
        }
    }

    bool IsInFront(GameObject obj)
    {
        // Converts the target to local space and tests local z > 0, which means anywhere in the
        // half-space ahead of the player.
        return Vector3.Dot(Vector3.forward, this.gameObject.transform.InverseTransformPoint(obj.transform.position)) > 0;
    }

    public void UpdateStats()
    {
        // While charging, the charge speed is kept. The new multiplier takes effect when
        // HandleCooldowns ends the charge.
        if (state != PlayerState.CHARGING)
        {
            currentSpeed = movementSpeed * baseSpeedMultiplier;
        }
    }

    /// <summary>
    /// Charging or dodging makes the player immune and shows EVADED instead of a number.
    /// </summary>
    void ApplyDamage(int damage)
    {
        if (state != PlayerState.CHARGING && state != PlayerState.DODGING)
        {
            GetComponents<AudioSource>()[3].Play();
            // Health is clamped at 0 and cannot go negative.
            health = Mathf.Max((health - damage), 0);
            RollFireBreath(GenerateDamageInfo());

            // Uses viewport coordinates because the popup is a GUIText, placed slightly above the
            // player.
            Vector3 popupPos = Camera.main.WorldToViewportPoint(transform.position);
            popupPos.y += 0.1f;
            Transform popup = Instantiate(Resources.Load<Transform>("Damage Popup"), popupPos, Quaternion.identity) as Transform;
            popup.guiText.text = damage.ToString();
            popup.GetComponent<DamagePopupScript>().basicColor = Color.red;

            Flinch();
        }
        else
        {
            Vector3 popupPos = Camera.main.WorldToViewportPoint(transform.position);
            popupPos.y += 0.1f;
            Transform popup = Instantiate(Resources.Load<Transform>("Damage Popup"), popupPos, Quaternion.identity) as Transform;
            popup.guiText.text = "EVADED";
            popup.GetComponent<DamagePopupScript>().basicColor = new Color(0.6f, 0.9f, 0.6f);
        }

        // Checked after both branches. At 0 health, it sends fadeOut to CameraSystem with
        // GameOverScene and tips the body 90 degrees.
        if (health <= 0)
        {

            GameObject go = GameObject.Find("CameraSystem");
            go.SendMessage("fadeOut", "GameOverScene");

            isDead = true;
            transform.Rotate(new Vector3(1, 0, 0), -90);
        }
    }

    void Flinch()
    {
        // The flare shader stays on for flinchTimer seconds.
        baseMaterial.shader = Shader.Find("FX/Flare");
        flinchDelay = flinchTimer;
    }

    public bool IsAtFullHealth()
    {
        // Exact equality works because GainHealth clamps at maxHealth, and the max-health flask
        // raises both values together.
        return health == maxHealth;
    }

    void GainHealth(int amount)
    {
        // Clamped at maxHealth. The popup still shows the requested amount, not the amount
        // actually restored.
        health = Mathf.Min(health + amount, maxHealth);
        Vector3 popupPos = Camera.main.WorldToViewportPoint(transform.position);
        Transform popup = Instantiate(Resources.Load<Transform>("Damage Popup"), popupPos, Quaternion.identity) as Transform;
        popup.guiText.text = amount.ToString();
        popup.GetComponent<DamagePopupScript>().basicColor = Color.green;
        gainedHealthTimer = 2.0f;
    }

    void AddForceVelocity(Vector3 forceVector)
    {
        // Forces add up. Update is the only place they decay.
        forceVelocity += forceVector;
    }

    void GainFlask(FlaskController.Flask flaskName)
    {
        audio.PlayOneShot(obtained);

        // Create a HUD display for the flask.
        if (!flaskHUD.ContainsKey(flaskName))
        {
            // The HUD line is created only on the first pickup of a kind, and AddFlaskToHUD
            // registers it. It must be registered before the switch, which looks the line up to
            // write the count.
            GUIText hudText = Instantiate(Resources.Load<GUIText>("Flask HUD Text"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GUIText;

            AddFlaskToHUD(flaskName, hudText);
        }

        switch (flaskName)
        {
            case FlaskController.Flask.ATTACK_SPEED:
                attackSpeedFlaskCount++;
                // Each flask adds 0.25 to the swing playback speed. Two flasks give 1.5.
                attack_speed += 0.25f;

                GUIText attackSpeedHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out attackSpeedHUD);
                attackSpeedHUD.text = "Attack Speed: " + attackSpeedFlaskCount;

                flaskPopupText = "ATTACK SPEED";
                flaskInfoText = "Attack Speed Increased";
                flaskPopupColor = Color.red;
                break;
            case FlaskController.Flask.BASE_DAMAGE:
                damageFlaskCount++;
                // After one flask the roll is Range(3,6), giving 3 to 5.
                damageMin += 1;
                damageMax += 2;

                GUIText baseDamageHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out baseDamageHUD);
                baseDamageHUD.text = "Base Damage: " + damageFlaskCount;

                flaskPopupText = "DAMAGE";
                flaskInfoText = "Base Damage Increased";
                flaskPopupColor = Color.red;
                break;
            case FlaskController.Flask.CHAIN_LIGHTNING:
                chainLightningStacks++;

                GUIText chainLightningHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out chainLightningHUD);
                chainLightningHUD.text = "Chain Lightning: " + chainLightningStacks;

                flaskPopupText = "CHAIN LIGHTNING";
                flaskInfoText = "Chance to Chain Lightning on Attack";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
            case FlaskController.Flask.CRITICAL_CHANCE:
                criticalChanceFlaskCount++;
                // Each flask adds 0.2 to the chance. One flask gives 0.1 + 0.2 = 0.3.
                criticalChance += 0.2f;

                GUIText criticalChanceHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out criticalChanceHUD);
                criticalChanceHUD.text = "Critical Chance: " + criticalChanceFlaskCount;

                flaskPopupText = "CRITICAL CHANCE";
                flaskInfoText = "Critical Chance Increased";
                flaskPopupColor = Color.red;
                break;
            case FlaskController.Flask.CRITICAL_DAMAGE:
                criticalDamageFlaskCount++;
                criticalDamage += 0.5f;

                GUIText criticalDamageHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out criticalDamageHUD);
                criticalDamageHUD.text = "Critical Damage: " + criticalDamageFlaskCount;

                flaskPopupText = "CRITICAL DAMAGE";
                flaskInfoText = "Critical Damage Increased";
                flaskPopupColor = Color.red;
                break;
            case FlaskController.Flask.FLAME_BREATH:
                fireBreathStacks++;

                GUIText flameBreathHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out flameBreathHUD);
                flameBreathHUD.text = "Flame Breath: " + fireBreathStacks;

                flaskPopupText = "FLAME BREATH";
                flaskInfoText = "Chance to Flame Breath when hit";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
            case FlaskController.Flask.LIFE_REGEN:
                lifeRegenStacks++;

                GUIText lifeRegenHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out lifeRegenHUD);
                lifeRegenHUD.text = "Life Regen.: " + lifeRegenStacks;

                flaskPopupText = "LIFE REGENERATION";
                // Formats the cooldown without decimals, so it reads 6.
                flaskInfoText = "Regenerate Life Every " + lifeRegenCooldown.ToString("0") + " Seconds";
                flaskPopupColor = Color.green;
                break;
            case FlaskController.Flask.LIFESTEAL:
                lifeStealStacks++;

                GUIText lifestealHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out lifestealHUD);
                lifestealHUD.text = "Lifesteal: " + lifeStealStacks;

                flaskPopupText = "LIFESTEAL";
                flaskInfoText = "Chance to Lifesteal on Attack";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
            case FlaskController.Flask.MAX_HEALTH:
                maxHealthFlaskCount++;
                // Max health and current health both rise by 20, so the missing amount stays the
                // same.
                maxHealth += 20;
                health += 20;

                GUIText maxHealthHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out maxHealthHUD);
                maxHealthHUD.text = "Max Health: " + maxHealthFlaskCount;

                flaskPopupText = "MAX HEALTH";
                flaskInfoText = "Maximum Health Increased";
                flaskPopupColor = Color.green;
                break;
            case FlaskController.Flask.MOVEMENT_SPEED:
                movementSpeedFlaskCount++;
                // The multiplier goes from 1.0 to 1.5, giving 337.5 speed once UpdateStats runs.
                baseSpeedMultiplier += 0.5f;
                UpdateStats();

                GUIText movementSpeedHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out movementSpeedHUD);
                movementSpeedHUD.text = "Movement Speed: " + movementSpeedFlaskCount;

                flaskPopupText = "MOVEMENT SPEED";
                flaskInfoText = "Movement Speed Increased";
                flaskPopupColor = Color.green;
                break;
            case FlaskController.Flask.FIRE_SWORD:
                fireSwordStacks++;

                GUIText fireSwordHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out fireSwordHUD);
                fireSwordHUD.text = "Fire Sword: " + fireSwordStacks;

                flaskPopupText = "FIRE SWORD";
                flaskInfoText = "Chance to Burn enemies on Attack";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
            case FlaskController.Flask.ICE_SHARDS:
                iceShardStacks++;

                GUIText iceShardHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out iceShardHUD);
                iceShardHUD.text = "Ice Shards: " + iceShardStacks;

                flaskPopupText = "ICE SHARDS";
                flaskInfoText = "Chance to Ice Shards on Attack";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
            case FlaskController.Flask.LIGHTNING_RING:
                lightningRingStacks++;

                // Each pickup spawns a new ring. Its damage is half a base roll, but never less
                // than 1.
                GameObject ring = Instantiate(Resources.Load("Ring of Lightning"), transform.position, Quaternion.identity) as GameObject;
                ring.GetComponent<RingOfLightningScript>().StartRing(this.gameObject, Mathf.Max(1, UnityEngine.Random.Range(damageMin, damageMax) / 2));

                GUIText lightningRingHUD = new GUIText();
                flaskHUD.TryGetValue(flaskName, out lightningRingHUD);
                lightningRingHUD.text = "Ring of Lightning: " + lightningRingStacks;

                flaskPopupText = "RING OF LIGHTNING";
                flaskInfoText = "Damage to enemies within radius";
                flaskPopupColor = Color.magenta;
                audio.PlayOneShot(special_flask_audio);
                break;
        }

        GameObject pickupParticle = Instantiate(Resources.Load<GameObject>("Flask Pickup Particle"), transform.position, Quaternion.identity) as GameObject;
        pickupParticle.transform.parent = this.gameObject.transform;
        // Restarts the centre banner for 2.5 s.
        flaskPopupTimer = POPUP_COOLDOWN;
    }

    void AddFlaskToHUD(FlaskController.Flask name, GUIText text)
    {
        // Positions are in viewport units, stacked by the number of lines already present. The
        // first line sits at y 0.01 and the second at 0.032.
        text.transform.position = new Vector3(0.01f, 0.01f + (0.022f * flaskHUD.Count), 0.0f);

        switch (name)
        {
            case FlaskController.Flask.ATTACK_SPEED:
                text.color = Color.red;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.BASE_DAMAGE:
                text.color = Color.red;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.CHAIN_LIGHTNING:
                text.color = Color.magenta;
                flaskHUD.Add(name, text);
                (swordEffects[0] as GameObject).SetActive(true);
                break;
            case FlaskController.Flask.CRITICAL_CHANCE:
                text.color = Color.red;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.CRITICAL_DAMAGE:
                text.color = Color.red;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.FLAME_BREATH:
                text.color = Color.magenta;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.LIFE_REGEN:
                text.color = Color.green;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.LIFESTEAL:
                text.color = Color.magenta;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.MAX_HEALTH:
                text.color = Color.green;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.MOVEMENT_SPEED:
                text.color = Color.green;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.FIRE_SWORD:
                text.color = Color.magenta;
                (swordEffects[1] as GameObject).SetActive(true);
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.ICE_SHARDS:
                text.color = Color.magenta;
                flaskHUD.Add(name, text);
                break;
            case FlaskController.Flask.LIGHTNING_RING:
                text.color = Color.magenta;
                flaskHUD.Add(name, text);
                break;
        }
    }

    void OnGUI()
    {
        // Everything below is laid out on the 1024x768 canvas and scaled to the screen.
        uiScale.x = Screen.width / ORIGINAL_WIDTH;
        uiScale.y = Screen.height / ORIGINAL_HEIGHT;
        uiScale.z = 1;

        var svMat = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, uiScale);

        // x 341 with width 341 places the bar in the middle third of the 1024-wide canvas.
        Rect healthBarRect = new Rect(341, 691.2f, 341, 30);
        string healthMessage = health.ToString() + "/" + maxHealth.ToString();

        GUIDisplay guiDisp = new GUIDisplay();
        guiDisp.DrawRectangle(new Rect(331, 622.08f, 361, 120), new Color(0.0f, 0.0f, 0.0f, 0.5f));
        guiDisp.DrawFloatingHealth(healthBarRect, health, maxHealth, 341, healthBarRect.height - 4);
        if (gainedHealthTimer > 0.0f)
        {
            // The fade value runs from 1 down to 0 over the 2 s after a heal.
            guiDisp.DrawFloatingGainedHealth(healthBarRect, health, maxHealth, 341, healthBarRect.height - 4, gainedHealthTimer / 2);
        }
        healthBarRect.y -= 1;
        guiDisp.DrawOutline(healthBarRect, healthMessage, Color.black, Color.white, 16);

        healthBarRect.y -= 16;

        // Fill is the elapsed cooldown over the total: empty right after a charge and full when
        // the ability is ready.
        guiDisp.DrawPercentageBar(healthBarRect, abilityCooldown - abilityTimer, abilityCooldown, 341, healthBarRect.height - 24, new Color(0.9f, 0.9f, 0.9f, 0.75f));

        // One style is reused: first for the gold coin, then switched to the crossed swords for
        // the ability icon.
        GUIStyle goldIconStyle = new GUIStyle();
        goldIconStyle.onNormal.background = goldCoinTexture;
        goldIconStyle.normal.background = goldCoinTexture;

        GUI.backgroundColor = new Color(0.9f, 0.9f, 0.9f, 0.95f);

        Rect goldIconRect = new Rect(351, 633.6f, 34, 34);
        GUI.Box(goldIconRect, "", goldIconStyle);

        goldIconStyle.onNormal.background = crossedSwordsTexture;
        goldIconStyle.normal.background = crossedSwordsTexture;

        // The ability icon is greyed out while the cooldown is running.
        if (abilityTimer > 0.0f)
        {
            GUI.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.85f);
        }
        else
        {
            GUI.backgroundColor = Color.white;
        }

        Rect abilityIconRect = new Rect(632, 633.6f, 34, 34);
        GUI.Box(abilityIconRect, "", goldIconStyle);

        // The gold amount is drawn just to the right of the coin.
        goldIconRect.x += 35.0f;
        goldIconRect.y += 4.0f;
        guiDisp.DrawOutline(goldIconRect, gold.ToString(), Color.black, Color.white, 20);

        if (flaskPopupTimer > 0.0f)
        {
            // The banner is centred horizontally and starts at the vertical midpoint (384).
            Rect flaskPopupFocusRect = new Rect(341, 384, 341, 96);
            guiDisp.DrawRectangle(flaskPopupFocusRect, new Color(0.0f, 0.0f, 0.0f, 0.75f));
            flaskPopupFocusRect.y -= 8.0f;
            guiDisp.DrawOutline(flaskPopupFocusRect, flaskPopupText, flaskPopupColor, Color.white, 40);
            flaskPopupFocusRect.y += 40.0f;
            guiDisp.DrawOutline(flaskPopupFocusRect, flaskInfoText, Color.black, Color.white, 18);
        }

        // Restores the matrix so later GUI drawing is not scaled.
        GUI.matrix = svMat;
    }

    void TrailStuff()
    {
        if (OnTrail == true)
        {
            // Scaled by the Animator speed, so faster attacks shorten the trail. With TrailReset
            // 0.4 and speed 2, it lasts 0.2 s.
            TrailTimer -= Time.deltaTime * anim.speed;
            if (TrailTimer <= 0)
            {
                OffTrail = true;
                OnTrail = false;
            }
        }

        // Hides the trail and clears the flag, so the trail is turned off only once per swing.
        if (OffTrail == true)
        {
            WeaponTrailObj.GetComponent<Xft.XWeaponTrail>().Deactivate();
            WeaponTrailObj.SetActive(false);
            OffTrail = false;
        }
    }

    void SlowedFunc()
    {
        if (Slowed == true)
        {
            // The freeze sound plays only on the first slowed frame, while SlowTime still equals
            // SlowReset.
            if (SlowTime == SlowReset)
            {
                audio.PlayOneShot(FreezeClip, 0.4f);
            }
            SlowTime -= Time.deltaTime;
            // Set every frame, so a flinch restoring baseShader mid-slow is overridden on the next
            // frame.
            baseMaterial.shader = Shader.Find("FX/Diamond");
            // When the slow runs out, it plays the break sound, restores the shader and resets the
            // timer for the next slow.
            if (SlowTime <= 0)
            {
                audio.PlayOneShot(IceBreakClip, 0.4f);
                baseMaterial.shader = baseShader;

                Slowed = false;
                SlowTime = SlowReset;
            }
        }
    }
}
