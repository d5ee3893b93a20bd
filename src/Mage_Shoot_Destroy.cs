using UnityEngine;

/// <summary>
/// Removes a one-shot effect once a single particle lifetime has passed.
/// </summary>
public class Mage_Shoot_Destroy : MonoBehaviour {

	float m_LifeTime;

	// Use this for initialization
	void Start () {
		m_LifeTime = particleSystem.startLifetime;
	}
	
	// Update is called once per frame
	void Update () {
	
		m_LifeTime -= Time.deltaTime;

		if(m_LifeTime <= 0.0f)
		{
			Destroy (gameObject);
		}
	}

}
