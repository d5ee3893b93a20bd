/*
 * Flies a green tinted effect from just above its spawn point toward the player over one second,
 * growing then shrinking, fading out, and destroying itself at the end. The player's position is
 * read once in Start, so the effect heads for where the player stood at spawn.
 */
using UnityEngine;

public class LifestealEffectScript : MonoBehaviour {
	// vars
	private float timer = 0;
	private GameObject player;
	private Vector3 startPos;
	private Vector3 endPos;
	private float lifetime = 1;
	
	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player");
		transform.Rotate(270,0,0);
		startPos = transform.position;
		startPos.y +=0.8f;
		endPos = player.transform.position;
		endPos.y+=0.65f;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		transform.position = Vector3.Slerp(startPos, endPos, timer/lifetime);
		
		if(timer < lifetime/2){
		Vector3 scale = Vector3.zero;
		// First half-second grows from 0.3 to 0.5; at 0.25 seconds the factor is 0.5, giving a
		// scale of 0.4.
		scale.x = Mathf.Lerp(0.3f,0.5f,timer/(lifetime/2));
		scale.y = Mathf.Lerp(0.3f,0.5f,timer/(lifetime/2));
		scale.z = Mathf.Lerp(0.3f,0.5f,timer/(lifetime/2));
		gameObject.transform.localScale = scale;
		} else {
		Vector3 scale = Vector3.zero;
		scale.x = Mathf.Lerp(0.5f,0.15f,(timer-lifetime/2)/(lifetime/2));
		scale.y = Mathf.Lerp(0.5f,0.25f,(timer-lifetime/2)/(lifetime/2));
		scale.z = Mathf.Lerp(0.5f,0.15f,(timer-lifetime/2)/(lifetime/2));
		gameObject.transform.localScale = scale;			
		}
		// Alpha falls from 1 to 0 as the timer nears lifetime.
		renderer.material.SetColor("_TintColor", new Color(0.5f,1,0.5f,1-timer/lifetime));
		
		if(timer >= lifetime){
			Destroy(gameObject);
		}
	}
}
