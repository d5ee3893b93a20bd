/*
 * A damageable enemy spawner. While aggro is true, Update counts currentTime up to spawnTimer and
 * calls SpawnWave. SpawnWave creates enemies in front of the spawner under the same parent,
 * including a spider flock sized by difficulty. ApplyDamage arrives by SendMessage, shows a popup,
 * flashes the skull and pillar, and calls Died at zero health. Died hides the spawner, opens a
 * portal, notifies the boss door, game controller and key flame, and removes the object two
 * seconds later.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	
	public GameObject keyFlame;
    /// <summary>
    /// Public so child ScaleMe scripts can read it; it counts from 0 up to spawnTimer between
    /// waves.
    /// </summary>
    public float currentTime;
	public GameObject enemyType;
    public GameObject Destroy_Particle;

	public GameObject singleSpider;

	private float spawnTimer = 15.0f;
	
	public Texture2D dead_platform_texture;
	public int max_health = 30;
    private int health;
	public bool aggro;
    public GameObject portal;
    private float flinchDelay;
    private float flinchTimer = 0.1f;
    private Shader baseShader;
    private Material childMaterialSkull;
    private Material childMaterialPillar;
    private bool isDead;


	// Use this for initialization
	void Start () {
        health = max_health;
        // Starting at spawnTimer makes the first wave appear on the first aggro frame.
        currentTime = spawnTimer;

        foreach (Transform child in transform)
            if (child.gameObject.name == "BullSkull")
            {
                // Reading renderer.material gives this object its own material instance, so shader
                // swaps affect only this spawner.
                childMaterialSkull = child.gameObject.renderer.material;
            }
            else if (child.gameObject.name == "Pillar")
            {
                childMaterialPillar = child.gameObject.renderer.material;
            }

        // Start needs a child named BullSkull. Both materials go back to the skull's shader after
        // a flinch.
        baseShader = childMaterialSkull.shader;
	}
	
	// Update is called once per frame
	void Update () {
        if (aggro)
        {
            currentTime += Time.deltaTime;
            if (currentTime >= spawnTimer)
            {
                SpawnWave();
                currentTime = 0;
            }

            // The flinch countdown sits inside the aggro block, so it only advances while aggro is
            // true.
            if (flinchDelay > 0.0f)
            {
                flinchDelay -= Time.deltaTime;
                if (flinchDelay <= 0.0f)
                {
                    flinchDelay = 0.0f;
                    childMaterialSkull.shader = baseShader;
                    childMaterialPillar.shader = baseShader;
                }
            }
        }
	}
	
	void SpawnWave() {
        if (!isDead)
        {
            if (enemyType == null)
            {
                Debug.Log("Set an enemy type in the spawner object");
                return;
            }

            // The difficulty sets the spider flock size: difficulty 2 gives 6 spiders, and
            // difficulty 0 gives none.
            int numEnemies = GameObject.FindGameObjectWithTag("GameController").GetComponent<LevelControllerScript>().current_difficulty;

            // All enemies in a wave appear two units in front of the spawner.
            Vector3 spawnPos = transform.position + (transform.forward * 2);

            // Mage types spawn as a pair. Each copy takes the prefab's plain name and is parented
            // to the spawner's own parent, so it is a sibling of the spawner.
            if (enemyType.name == "Necromancer" || enemyType.name == "FireMage" || enemyType.name == "Ice Mage")
            {
                GameObject spawned = Instantiate(enemyType, spawnPos, transform.rotation) as GameObject;
                spawned.name = enemyType.name;
                spawned.transform.parent = transform.parent;

                spawned = Instantiate(enemyType, spawnPos, transform.rotation) as GameObject;
                spawned.name = enemyType.name;
                spawned.transform.parent = transform.parent;
            }

            if (enemyType.name == "Flock")
            {
                // numSpawn is set on the source object before Instantiate, so the copy carries
                // that value; the spider flock below works the same way.
                enemyType.transform.GetComponent<Flocking>().numSpawn = 5;

                GameObject spawned = Instantiate(enemyType, spawnPos, transform.rotation) as GameObject;
                spawned.name = enemyType.name;
                spawned.transform.parent = transform.parent;
            }

            if (numEnemies != 0)
            {
                singleSpider.GetComponent<Flocking>().numSpawn = numEnemies * 3;

                GameObject spawned = Instantiate(singleSpider, spawnPos, transform.rotation) as GameObject;
                spawned.name = singleSpider.name;
                spawned.transform.parent = transform.parent;
            }
        }
	}

    void ApplyDamage(CombatSystemScript.DamageInfo di)
    {
        // Hits on a dead spawner are ignored. AudioSource 1 is the hurt sound and AudioSource 0,
        // played in Died, is the death sound, so both must exist.
        if (!isDead)
        {
            //play damage sound
            GetComponents<AudioSource>()[1].Play();

            Vector3 PopupPos = Camera.main.WorldToViewportPoint(transform.position);
            PopupPos.y += 0.1f;

            //instantiate inview damage popup floating number
            Transform popup = Instantiate (Resources.Load<Transform>("Damage Popup"), PopupPos, Quaternion.identity) as Transform;

            //if normal damage
            if(di.type == CombatSystemScript.damageType.BASIC)
            {
                //if critical
                if(di.isCritical)
                {
                    //set damage number to crit color (yellow)
                    popup.GetComponent<DamagePopupScript>().basicColor = Color.yellow;
                }
            }
            //if lightning, set number to lightning color
            else if(di.type == CombatSystemScript.damageType.LIGHTNING)
            {
                popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.lightningColor;
            }
            //if fire set number fire color
            else if(di.type == CombatSystemScript.damageType.FIRE)
            {
                popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.fireColor;
            }
            //if cold set number to cold color
            else if(di.type == CombatSystemScript.damageType.COLD)
            {
                popup.GetComponent<DamagePopupScript>().basicColor = CombatSystemScript.DamageColors.coldColor;
            }

            //display damage number
            health -= di.damage;
            // Damage is subtracted before the popup text is set, and Flinch runs even on the
            // killing hit.
            popup.guiText.text = di.damage.ToString();
            
            //flinch
            Flinch();
            
            //die if no health
            if (health <= 0)
            {
                Died();
            }
        }
	}
	
	void ApplyLifesteal() {
	}

    void Died()
    {
        // GetComponentInParent checks this object first, so the dead texture goes on its own
        // renderer if it has one, else on the nearest ancestor's.
        GetComponentInParent<Renderer>().material.mainTexture = dead_platform_texture;
        // Turning off the collider stops further hits during the two seconds before removal.
        GetComponent<Collider>().enabled = false;
        if (portal != null)
            portal.GetComponentInChildren<Portal>().Open();

        health = 0;
        // isDead blocks further damage, waves and health-bar drawing.
        isDead = true;
        Instantiate(Destroy_Particle, transform.position, transform.rotation);
        GetComponents<AudioSource>()[0].Play();
        
        //hide all child renderers and replace the spawner effect with a particle
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so removing SpawnerEffect does not
            // change childCount or the indices during this loop.
            Transform child = transform.GetChild(i);
            if (child.renderer != null)
                child.renderer.enabled = false;
            if (child.name == "SpawnerEffect")
            {
                Instantiate(Destroy_Particle, child.transform.position, child.transform.rotation);
                Destroy(child.gameObject);
            }
        }

        GameObject bossdoor = GameObject.FindGameObjectWithTag("BossDoor");
        if (bossdoor != null)
        {
            // The boss door, game controller and key flame are each notified only if found.
            // IncreaseDifficulty raises the level's difficulty, which later waves read.
            bossdoor.SendMessage("SpawnerDied");
        }

        GameObject controller = GameObject.FindGameObjectWithTag("GameController");
        if (controller != null)
        {
            controller.SendMessage("IncreaseDifficulty");
        }

		if (keyFlame != null)
		{
			keyFlame.SendMessage("SpawnerKilled");
		}

        // The two-second delay leaves time for the death sound and particles to play.
        Destroy(gameObject, 2.0f);
    }
	
	void Flinch() {
        // Both materials flash with the Flare shader for flinchTimer, 0.1 seconds.
        childMaterialSkull.shader = Shader.Find("FX/Flare");
        childMaterialPillar.shader = Shader.Find("FX/Flare");
        flinchDelay = flinchTimer;
	}
	
	void OnGUI()
	{
		if(!isDead)
		{
			// Where the obj actually is
			Vector3 objLoc = Camera.main.WorldToScreenPoint(transform.position);
			// Screen y grows upward and GUI y grows downward, so y is flipped before the box is
			// placed above the spawner.
			objLoc.y = Screen.height - (objLoc.y + 1);
			Rect box = new Rect(objLoc.x - 55, objLoc.y - 85, 70, 30);
			
			// The string to display above the floating bar
			string healthBar = health.ToString() + "/" + max_health.ToString();
			
			// Draw outline and draw the floating bar
			GUIDisplay guiDisplay = new GUIDisplay();
			guiDisplay.DrawOutline(box, healthBar, Color.black, Color.white, 13);
			box.y += 25;
			guiDisplay.DrawFloatingHealth(box, health, max_health, 110.0f, 6.0f);
		}
	}
}
