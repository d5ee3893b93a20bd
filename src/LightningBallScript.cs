using UnityEngine;

/// <summary>
/// Lightning ball: draws a jittering 4-point line from itself to the player's collider centre every
/// frame.
/// </summary>
public class LightningBallScript : MonoBehaviour {
	// vars
	LineRenderer lr;
	GameObject player;
	
	// Use this for initialization
	void Start () {
		lr = GetComponent<LineRenderer>();
		lr.SetVertexCount(4);
		lr.SetWidth(0.1f,0.1f);
		
		player = GameObject.Find ("Player");
	}
	
	// Update is called once per frame
	void Update () {
		
		//set the start of the ball
		lr.SetPosition(0,transform.position);
			
			// draw lightning for the line
			for(int i = 1; i < 3; i++) {
			    // Points 1 and 2 sit a third and two thirds of the way along, each jittered by up
			    // to 0.2 units on every axis.
			    Vector3 pos = Vector3.Lerp( transform.position, player.collider.bounds.center, i / 3f);
			    pos.x += Random.Range(-0.2f, 0.2f);
				pos.y += Random.Range(-0.2f, 0.2f);
				pos.z += Random.Range(-0.2f, 0.2f);
			    lr.SetPosition (i, pos);
			}
		
		// set the final point as the player's position
		lr.SetPosition(3, player.collider.bounds.center);
	}
}
