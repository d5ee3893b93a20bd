/*
 * Carries the player out of the level in a cart once the door has been opened and the player
 * interacts. After a one-second pause the cart drives backward along its local z for four seconds,
 * holding the player at its centre, then asks the camera system to fade to the win screen.
 */
using UnityEngine;

public class CartExit : MonoBehaviour {

	bool doorOpen;
	bool playerEntered;
	float startTimer = 1.0f;
	float endTimer = 4.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (playerEntered)
		{
			// Mathf.Max clamps each timer to exactly 0, which makes the equality tests below
			// reliable.
			startTimer = Mathf.Max(0, startTimer - Time.deltaTime);

			if (startTimer==0)
			{
				endTimer = Mathf.Max(0, endTimer - Time.deltaTime);
				transform.Translate(0,0,-Time.deltaTime);
				GameObject.Find("Player").transform.position = collider.bounds.center;

				if (endTimer==0)
				{
					// Sent every frame once endTimer reaches 0.
					GameObject.Find("CameraSystem").SendMessage("fadeOut", "WinScreen");
				}
			}
		}
	}

	void OpenDoor()
	{
		doorOpen = true;
	}

	void Interact()
	{
		if (doorOpen)
		{
			// Parenting makes the player follow the cart's translation.
			playerEntered = true;
			GameObject.Find("Player").transform.position = collider.bounds.center;
			GameObject.Find("Player").transform.parent = transform;
		}
	}
}
