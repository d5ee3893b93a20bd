/*
 * Sells a random flask. While the player is close and the chest is still shut, its gold price is
 * shown above it. Interact takes the gold and opens the chest, and once the opening animation
 * ends, Update spawns one flask. A failed purchase starts a short timer that tints and enlarges
 * the price.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chest : MonoBehaviour 
{	
	bool open = false;
	bool spawned = false;
	public List<GameObject> flask;
	public float distanceToGui = 2f;

	public int amount = 50;
	Texture2D goldIcon;
    public AudioClip chestSound;
    public AudioClip negative;

	GameObject playerPos;
	GUIDisplay d;

	float chestFailTimer = 0f;
	float chestFailCooldown = 0.5f;



	// Use this for initialization
	void Start ()
	{
		playerPos = GameObject.FindGameObjectWithTag("Player");
		d = new GUIDisplay();
		goldIcon = Resources.Load<Texture2D>("goldCoinGUI");
        // Integer Random.Range excludes its maximum, so the price is between 50 and 69.
        amount = Random.Range(50, 70);
	}
	
	// Update is called once per frame
	void Update () 
	{
		chestFailTimer = Mathf.Max(0, chestFailTimer - Time.deltaTime);
		// The spawned flag makes the flask appear only once after opening.
		if (!spawned && open && !animation.IsPlaying("ChestAnim"))
		{
			Vector3 pos = transform.position;
			pos.y = 0.4f;
			Instantiate(flask[Random.Range(0,flask.Count)],pos,transform.rotation);
			spawned = true;
		}
	}

	void OnGUI()
	{
		if ((playerPos.transform.position - transform.position).sqrMagnitude <= distanceToGui * distanceToGui && !open)
		{
			Vector3 screenPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
			// Screen coordinates start at the bottom and GUI coordinates at the top, so y is
			// flipped.
			screenPos.y = Screen.height - (screenPos.y + 1);

			GUIStyle goldStyle = new GUIStyle();
			goldStyle.onNormal.background = goldIcon;
			goldStyle.normal.background = goldIcon;
			GUI.backgroundColor = Color.white;

			Rect goldIconRect = new Rect(screenPos.x - 45, screenPos.y - 88, 32, 32);
			GUI.Box(goldIconRect,string.Empty,goldStyle);
			
			if (chestFailTimer > 0)
			{
				// As the fail timer runs down, the price fades from red to white and shrinks from
				// 28 to 18 points; with 0.25 seconds left the blend is 0.5, giving size 23.
				d.DrawOutline(new Rect(screenPos.x - 20, screenPos.y - 85, 50, 20), amount.ToString(), Color.black, Color.Lerp(Color.white, Color.red, chestFailTimer / chestFailCooldown), (int)Mathf.Lerp(18,28,chestFailTimer / chestFailCooldown));
			}
			else
			{
				d.DrawOutline(new Rect(screenPos.x - 20, screenPos.y - 85, 50, 20), amount.ToString(), Color.black, Color.white, 18);
			}
		}
	}

	void OpenChest()
	{
		Transform chestMesh = transform.FindChild("ChestMesh");
		chestMesh.gameObject.renderer.material.SetColor("_OutlineColor", new Color(1f,1f,1f,0f));
		particleSystem.enableEmission = false;
        audio.PlayOneShot(chestSound);
		animation.Play("ChestAnim");
		animation["ChestAnim"].speed = 3;
		open = true;
	}

	void Interact()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		PlayerScript playerStats = player.gameObject.GetComponent<PlayerScript>();
		if (playerStats)
		{	
			// A chest that is already open counts as a failure even when the player has enough
			// gold.
			if (playerStats.gold >= amount && !open)
			{
				playerStats.gold -= amount;
				OpenChest();
			}
			else if (open || playerStats.gold < amount)
			{
				chestFailTimer = chestFailCooldown;
				// Only this one-shot plays quieter.
				audio.PlayOneShot(negative, 0.25f);
			}
		}
	}
}
