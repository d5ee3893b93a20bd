/*
 * Pickup that is tossed upward, spins while it falls and settles at y = 0.3. It creeps toward the
 * player inside 4 units and, on contact, sends GainFlask with CRITICAL_CHANCE. Update calls
 * ShootFlask until the flask lands. After pickup it keeps the object alive but hidden far away
 * while timer counts down from 3, then destroys it. OnGUI works from the same used flag and timer.
 */
using UnityEngine;

public class CriticalChanceFlaskScript : MonoBehaviour {

    bool used = false;
    float timer = 3;
    int curTargIndex = 0;
    Vector3[] targs = new Vector3[4];
    Vector3 curTarg = Vector3.zero;
    GameObject playerPos;
    Vector3 v;
    float speed = 5;
    float dist;
    bool spawning = true;
    

	// Use this for initialization
	void Start () 
    {
        transform.Rotate(0, -90, 0);
        playerPos = GameObject.FindGameObjectWithTag("Player");
        rigidbody.AddForce(0, 250, 0);
	}
	
	// Update is called once per frame
	void Update () 
    {
        float step = speed * Time.deltaTime;

        

        v = playerPos.transform.position - transform.position;
        dist = v.magnitude;
        if (dist <= 4)
		transform.position = Vector3.MoveTowards(transform.position, playerPos.transform.position, step);



        if (spawning)
        ShootFlask();


        if (used)
        {
            timer -= Time.deltaTime;
            Vector3 hide = new Vector3(999, 999, 999);
            transform.position = hide;
        }
        if (timer < 0.0f)
            Destroy(gameObject);

	}

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "Player")
        {
            PlayerScript player = other.gameObject.GetComponent<PlayerScript>();
            if (player)
            {
                player.SendMessage("GainFlask", FlaskController.Flask.CRITICAL_CHANCE);
                used = true;
                // Turning the collider off stops a second collision from sending GainFlask again
                // while the object waits out its timer.
                collider.enabled = false;
            }
        }
    }

    void OnGUI() {
        if (used) {
            GUIStyle myStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
            myStyle.alignment = TextAnchor.MiddleCenter;
            myStyle.normal.textColor = Color.white;
            myStyle.fontSize = 16;

            Vector3 wantedPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            // WorldToScreenPoint measures y up from the bottom of the screen, while GUI measures
            // it down from the top, so the value is flipped.
            wantedPos.y = Screen.height - (wantedPos.y + 1);

            // Alpha tracks the remaining timer: 1 with 2 seconds left, 0.5 with 1 second left.
            GUI.color = new Color(1f, 1f, 1f, timer / 2.0f);
        }
    }

    void ShootFlask()
    {
        if (transform.position.y <= 0.3f)
        {
            spawning = false;
            Vector3 temp = transform.position;
            temp.y = 0.3f;
            transform.position = temp;
            rigidbody.isKinematic = true;
        }
        else
        {
            transform.Translate(transform.forward / 5);
            transform.Rotate(80 * 16 * Time.deltaTime, 0, 0);
        }
        
    }
}
