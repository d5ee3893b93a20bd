/*
 * Scales, spins and brightens this object each frame from the parent Spawner's currentTime. A
 * currentTime of 30 gives scale 2.25, and 15 gives 1.125.
 */
using UnityEngine;

public class ScaleMe : MonoBehaviour {

   
    float scaleFactor;
 
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        scaleFactor = GetComponentInParent<Spawner>().currentTime;
        transform.localScale = new Vector3(2.25f * scaleFactor / 30.0f, 2.25f * scaleFactor / 30.0f, 2.25f * scaleFactor / 30.0f);
        transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f) * Time.deltaTime * scaleFactor * 15.0f);
        GetComponent<Light>().intensity = (GetComponent<Light>().intensity * (scaleFactor / 30.0f) + 0.25f);
	}
}
