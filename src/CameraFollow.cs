/*
 * Keeps the camera at its starting height above the player, offset by distance along z, and eases
 * toward that point each frame. It also moves a child called "Ground Indicator" under the player
 * and quits the application on Escape.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour 
{
	GameObject player;
	public float distance;
	float startingY;

	float followSpeed = 6;

	// Use this for initialization
	void Start () 
	{
		player = GameObject.FindWithTag("Player");
		startingY = transform.position.y;
	}

	// Update is called once per frame
	void Update () 
	{
		Vector3 desiredPosition;
		desiredPosition = new Vector3(player.transform.position.x, startingY, player.transform.position.z + distance);

		// The blend factor is deltaTime * 6, which closes about 0.1 of the gap per frame at 60
		// frames per second; while the player charges, the factor is four times larger.
		if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerScript>().state == PlayerScript.PlayerState.CHARGING)
			transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * followSpeed * 4);
		else
			transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * followSpeed);

		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			if (child.name == "Ground Indicator")
				child.transform.position = new Vector3(player.transform.position.x, 0.2f, player.transform.position.z);
		}

		if (Input.GetKeyDown (KeyCode.Escape))
			Application.Quit();
	}
}
