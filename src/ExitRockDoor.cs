using UnityEngine;

public class ExitRockDoor : MonoBehaviour {

	bool doorOpened;
	/// <summary>
	/// Moving 1 unit/s along local -Z for 3 s slides the door 3 units.
	/// </summary>
	float timer = 3;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (doorOpened && timer > 0)
		{
			timer = Mathf.Max(0, timer - Time.deltaTime);
			transform.Translate(0,0,-Time.deltaTime);
		}
	}

	void OpenDoor()
	{
		doorOpened = true;
	}
}
