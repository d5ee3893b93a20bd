/*
 * Raises a door by moving its parent upward once Open is called, then teleports the player to
 * destination on trigger entry while fully open. Open sets the flag, Update advances OpenAmount
 * each frame until OpenRatio reaches 1, and OnTriggerEnter uses that ratio as its gate.
 */
using UnityEngine;

public class Portal : MonoBehaviour {

	public float RequiredAmount = 5f;
	public float OpenRate = 2f;
	public Transform destination;
	public GameObject area;
	bool open = false;
	public float OpenRatio;
	public float OpenAmount;

	public AudioClip DoorMiddleSound;
	public AudioClip DoorLockSound;

	public GameObject Particle;
	GameObject partone;
	GameObject parttwo;
	GameObject partthree;
	
	public Vector3 UpAmount = Vector3.up * 3f;
	Vector3 StartPosition;

	public GameObject mySpawner;
	public AudioClip TeleportSFX;

	// Use this for initialization
	void Start () {
		StartPosition = this.transform.position;
		this.audio.volume = 0.3f;
		this.audio.clip = DoorMiddleSound;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(open && OpenRatio < 1.0f)
		{
			if(!this.audio.isPlaying)
				this.audio.Play();
			// This advances once per frame, not per second: with RequiredAmount 5 and OpenRate 2,
			// the ratio goes 0.4, then 0.8, then clamps to 1 on the third frame.
			OpenAmount += OpenRate;
			if(OpenAmount >= RequiredAmount)
			{
				OpenAmount = RequiredAmount;
				Vector3 pos = new Vector3(this.transform.position.x,0f,this.transform.position.z);
				// Old particles are destroyed first because a repeat Open call leaves OpenAmount
				// at RequiredAmount, so this branch runs again on the very next frame.
				if(partone != null)
				{
					Destroy(partone);
				}
				partone = Instantiate(Particle,pos,this.transform.rotation) as GameObject;
				if(parttwo != null)
				{
					Destroy(parttwo);
				}
				parttwo = Instantiate(Particle,pos + (this.transform.right * .5f),this.transform.rotation) as GameObject;
				if(partthree != null)
				{
					Destroy(partthree);
				}
				partthree = Instantiate(Particle,pos - (this.transform.right * .5f),this.transform.rotation) as GameObject;
			}
			OpenRatio = OpenAmount / RequiredAmount;
			if(OpenRatio == 1)
			{
				this.audio.Stop();
				this.audio.clip = DoorLockSound;
				this.audio.Play();
			}
			this.transform.parent.position = StartPosition + (UpAmount * OpenRatio);
		}
	}
	
	public void Open()
	{
		open = true;
		OpenRatio = 0f;
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.tag == "Player" && OpenRatio == 1) {
			if(area != null) {
				area.SetActive(!area.activeSelf);
			}
			Vector3 dest = destination.position;
			dest.y = col.transform.position.y;
			col.transform.position = dest;
			this.audio.PlayOneShot(TeleportSFX);
		}
	}
}
