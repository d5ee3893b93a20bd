using UnityEngine;

// LightningAttack Object to cast each Lightning bolt, used to control lifetime
public class HitByLightning : MonoBehaviour
{
		
	public float duration = 1f;
		
	// Use this for initialization
	void Start ()
	{
		// This removes only this component after the duration, not the game object.
		Destroy (this, duration);		
	}
}
