/*
 * Spawns a green effect that travels from its spawn point, raised 0.8, to the player's position
 * captured at Start, fading out and destroying itself after lifetime seconds.
 */
using UnityEngine;

public class SpiderLifesteal : MonoBehaviour
{
	private float timer = 0.0f;
	private float lifetime = 1.0f;
	private GameObject player;
	private Vector3 startPos, endPos;
	
	// Use this for initialization
	void Start ()
	{
		player = GameObject.Find("Player");
		startPos = transform.position;
		startPos.y += 0.8f;
		endPos = player.transform.position;
		endPos.y += 0.65f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime;
		// Slerp treats both points as vectors from the world origin, so the path arcs rather than
		// running straight.
		transform.position = Vector3.Slerp(startPos, endPos, timer/lifetime);
		
		//Scaling up
		if(timer < lifetime/2)
		{
			Vector3 vec = Vector3.zero;
			vec.x = Mathf.Lerp(0.003f, 0.005f, timer/(lifetime/2));
			vec.y = Mathf.Lerp(0.003f, 0.005f, timer/(lifetime/2));
			vec.z = Mathf.Lerp(0.003f, 0.005f, timer/(lifetime/2));
			gameObject.transform.localScale = vec;
		}
		else //Scaling down
		{
			Vector3 vec = Vector3.zero;
			// In the second half the width shrinks from 0.005 to 0.0015 but the height only to
			// 0.0025, so the effect ends taller than wide.
			vec.x = Mathf.Lerp(0.005f, 0.0015f, (timer - lifetime/2)/(lifetime/2));
			vec.y = Mathf.Lerp(0.005f, 0.0025f, (timer - lifetime/2)/(lifetime/2));
			vec.z = Mathf.Lerp(0.005f, 0.0015f, (timer - lifetime/2)/(lifetime/2));
			gameObject.transform.localScale = vec;
		}
		
		renderer.material.SetColor("_TintColor", new Color(0.5f, 1.0f, 0.5f, 1-timer/lifetime));
		
		if(timer >= lifetime)
			Destroy(gameObject);
	}
}
