/*
 * Lava that adds Burning to an enemy, or to a player who is not dodging or charging, when it
 * enters. This only happens once the random 2 to 4 second cooldown has run out.
 */
using UnityEngine;

public class LavaFloor : MonoBehaviour {
	GameObject PlayerRef;
	float BurnTimer;
	bool collision;
	
	void Start () {
		PlayerRef = GameObject.Find("Player");
		BurnTimer = Random.Range (2.0f, 4.0f);
	}
	
	// Update is called once per frame
	void Update () {
		BurnTimer -= Time.deltaTime;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player" && 
		   (other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.DODGING && 
		   other.GetComponent<PlayerScript>().state != PlayerScript.PlayerState.CHARGING))
		{
			if(BurnTimer <= 0.0f)
			{
				other.gameObject.AddComponent<Burning>();
				other.gameObject.GetComponent<Burning>().StartBurning(2);
				collision = true;
			}
				
		}
		
		 if(other.gameObject.tag == "Enemy")
		{
			if(BurnTimer <= 0.0f)
			{
				other.gameObject.AddComponent<Burning>();
				other.gameObject.GetComponent<Burning>().StartBurning(2);
				collision = true;
			}
		}
		 // One reset serves both checks, so any burn restarts the shared cooldown for every
		 // target.
		 if(collision)
		{
			collision = false;	
			BurnTimer = Random.Range (2.0f, 4.0f);
		}
	}
}
