using UnityEngine;

/// <summary>
/// Holds the starting world rotation each frame so parent rotation does not turn this object.
/// </summary>
public class FixRotationScript : MonoBehaviour {

    Quaternion rotation;

	// Use this for initialization
	void Start () {
        rotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
        transform.rotation = rotation;
	}
}
