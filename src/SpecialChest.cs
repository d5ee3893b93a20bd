using UnityEngine;
using System.Collections.Generic;

public class SpecialChest : MonoBehaviour
{
	//Gets the player position
	private GameObject playerPos;

	//Opening and spawning flags
	private bool open = false;
	/// <summary>
	/// Stops the flask from spawning again every frame once the animation has finished.
	/// </summary>
	private bool spawned = false;
	
	//Determines how close the player has to be to trigger the proper GUI
	public float distanceToGui = 2.0f;
	
	//Gets an object to show some text
	private GUIDisplay d;
	
	//Holds the item type we wish to create
	public List<GameObject> flask;
	
	//Holds the sounds the chest plays
	public AudioClip chestSound;
	/// <summary>
	/// Played when the player interacts with a chest that is already open.
	/// </summary>
	public AudioClip negative;
	
	//Hold an icon for the GUI that we want to display
	Texture2D goldIcon;
	
	// Use this for initialization
	void Start ()
	{
		//Grabs the player position data via tag
		playerPos = GameObject.FindGameObjectWithTag("Player");

		//Gets a display module
		d = new GUIDisplay();
		
		//Gets the correct texture for the GUI
		goldIcon = (Texture2D)Resources.Load("goldCoinGUI", typeof(Texture2D));
	}
	
	// Update is called once per frame
	void Update()
	{
		//If the object has been opened and the animation has plaid, open the chest
		if(!spawned && open && !animation.IsPlaying("ChestAnim"))
		{
			//Gets the chest position
			Vector3 flaskPos = this.transform.position;
			// This is a fixed world height, not one relative to the chest. The int overload of
			// Random.Range below excludes the max, so the index runs from 0 to Count-1; an empty
			// list would throw.
			flaskPos.y = 0.4f;
			
			//Spwans a random flask above the chest
			Instantiate(flask[Random.Range(0, flask.Count)], flaskPos, this.transform.rotation);
			spawned = true;
		}
	}
	
	/// <summary>
	/// Squared distances avoid a square root; the default 2 means within 2 units.
	/// </summary>
	void OnGUI()
	{
		//draws the open chest aglyph to show the user they can open the chest
		if((playerPos.transform.position - transform.position).sqrMagnitude <= distanceToGui * distanceToGui && !open)
		{
			//Draws a world GUI for the key
			Vector3 pos = Camera.main.WorldToScreenPoint(this.gameObject.transform.position);
			// Screen points start at the bottom left but GUI rects start at the top left, so y is
			// flipped.
			pos.y = Screen.height - (pos.y + 1);
			
			GUIStyle glyphStyle = new GUIStyle();
			glyphStyle.onNormal.background = goldIcon;
			glyphStyle.normal.background = goldIcon;
			
			GUI.backgroundColor = Color.white;
			Rect glyphLoc = new Rect(pos.x - 45, pos.y - 88, 32, 32);
			GUI.Box(glyphLoc, string.Empty, glyphStyle);

			d.DrawOutline(new Rect(pos.x - 50, pos.y + 40, 100, 80), "Press E", Color.black, Color.white, 14);
		}
	}

	//Opens the chest
	private void OpenChest()
	{
		//Turns of the outline
		Transform chest = transform.FindChild("ChestMesh");
		// Alpha 0 hides the outline without removing the material.
		chest.gameObject.renderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, 0));
		
		//Turns off the glow
		particleSystem.enableEmission = false;
		
		//Plays the chest sound
		audio.PlayOneShot(chestSound);
		
		//Plays the animation
		animation.Play("ChestAnim");
		// Three times normal speed, so the flask appears sooner, since Update waits for this
		// animation to stop.
		animation["ChestAnim"].speed = 3.0f;
		
		//Sets the open flag.  This will spawn the item later
		open = true;
	}
	
	private void Interact()
	{
		//Gets the player object
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		PlayerScript ps = (PlayerScript)player.gameObject.GetComponent("PlayerScript");
		
		//Checks if the player scipt is still there
		if(ps)
		{
			//If we are not open, open the chest. If we are, then we can tell the player we cant ope it (cant pickup gold since the gui doesnt exist)
			if(!open)
				OpenChest();
			else 
			{
				audio.PlayOneShot(negative, 0.25f);
			}
		}
	}
}
