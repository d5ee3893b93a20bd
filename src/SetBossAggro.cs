using UnityEngine;

public class SetBossAggro : MonoBehaviour {
	bool aggro = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider col) {
		// The flag lets the boss get the message only on the first player entry.
		if(col.tag == "Player" && !aggro) {
			aggro = true;
			this.GetComponentInParent<BossScript>().SendMessage("AggroTriggered");
		}
	}
}
