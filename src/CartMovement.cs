using UnityEngine;

/// <summary>
/// Eases the cart toward EndPos, covering about deltaTime/2 of the remaining gap each frame.
/// </summary>
public class CartMovement : MonoBehaviour 
{
	public Vector3 EndPos;

	// Use this for initialization
	void Start()
	{
		EndPos = new Vector3(45.1f, 14.2f, 0.07f);
	}
	
	// Update is called once per frame
	void Update() 
	{
		gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, EndPos, Time.deltaTime / 2f);

		// Once within 0.5 of EndPos on z this sends fadeOut every frame, not just once.
		if(gameObject.transform.position.z < EndPos.z + 0.5f)
		{
			GameObject mainCamera = GameObject.Find("Main Camera");
			mainCamera.SendMessage("fadeOut","Hub And Teleporters");
		}
	}
}
