using UnityEngine;

public class LightningBolt : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Each bolt gets its own random _StartSeed in [0, 1000).
        Material m = renderer.material;
        m.SetFloat("_StartSeed", Random.value * 1000.0f);
        renderer.material = m;
	}
	
	// Update is called once per frame
	void Update ()
    {

	}
}
