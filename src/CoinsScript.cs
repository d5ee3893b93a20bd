/*
 * Gives gold to the player on touch. The gold is added, the coin is hidden and its collider turned
 * off so it cannot be taken twice, a gold popup appears and a sound plays. The object is then
 * destroyed after timer, 3 seconds.
 */
using UnityEngine;

public class CoinsScript : MonoBehaviour
{
	public int amount = 10;
    public AudioClip gold_pickup;

	float timer = 3f;

	// Use this for initialization
	void Start ()
    {
		transform.Rotate(-90, 0, 0);
		transform.Translate(0, .5f, 0, Space.World);

	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			PlayerScript playerStats = other.gameObject.GetComponent<PlayerScript>();
			
			if (playerStats)
			{
				playerStats.gold += amount;
                renderer.enabled = false;
                collider.enabled = false;

				Vector3 textPos = Camera.main.WorldToViewportPoint(transform.position);

				Transform DamageText = Instantiate(Resources.Load<Transform>("Damage Popup"), textPos, Quaternion.identity) as Transform ;
				DamageText.GetComponent<DamagePopupScript>().basicColor = new Color(0.8f, 0.6f, 0f);
				DamageText.guiText.text = "Gold +" + amount;
                audio.PlayOneShot(gold_pickup);
				
				Destroy(gameObject, timer);
			}
		}
	}
}
