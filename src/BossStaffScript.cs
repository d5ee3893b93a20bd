using UnityEngine;

public class BossStaffScript : MonoBehaviour {


    /// <summary>
    /// Once set, the staff never damages the player again; nothing here resets it.
    /// </summary>
    public bool hitPlayer = false;

    // Use this for initialization
    void Start () {

   }
	
	// Update is called once per frame
	void Update () {

	}

    //This is used to detect player collisions with the attack, damages
    //the player only once.
    private void OnTriggerEnter(Collider other)
    {
        // Make sure the only collision is with the player 
        if (other.gameObject.tag == "Player" && !hitPlayer)
        {
            // Fixed damage of 3; not configurable.
            other.gameObject.SendMessage("ApplyDamage",3);
            hitPlayer = true;
        }
    }
}
