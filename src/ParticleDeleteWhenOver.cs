/*
 * Destroys its object once duration plus startLifetime have passed.
 */
using UnityEngine;

public class ParticleDeleteWhenOver : MonoBehaviour {
	
	void Start () {
		Destroy(gameObject, particleSystem.duration + particleSystem.startLifetime);
	}
	
	void Update () {
	}
}
