using UnityEngine;

public class AggroTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnTriggerEnter(Collider col)
	{		//Only triggered by player.
		if(col.gameObject.tag == "Player")
		{
			// Requires a Spawner on this object or a parent; otherwise s is null and this throws.
			Spawner s = GetComponentInParent<Spawner>();
			s.aggro = true;
		}
	}
}
