using UnityEngine;

/// <summary>
/// Ice zone: boosts the speed of the player as it enters.
/// </summary>
public class IceSlideZone : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// works if the player enters the zone.
	void OnTriggerEnter(Collider col)
	{	
	// if it is the player collider...
			if (col.tag == "Player") {
		
		// double the velocity for more slide
		col.gameObject.rigidbody.velocity *= 2;
		
	}
	}
}
