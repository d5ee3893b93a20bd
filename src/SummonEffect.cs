using UnityEngine;

/// <summary>
/// Rotating magic effect that lasts lifeTime seconds and, once given a caster position, draws a
/// jittering line from that caster to itself.
/// </summary>
public class SummonEffect : MonoBehaviour {

	private Vector3 vel;
	private LineRenderer lr;
	public float speed = 10;
	public float lifeTime = 4;
	private Vector3 casterPos = Vector3.zero;	//use line to caster
	
	// Use this for initialization
	void Start () {
		// Rotation happens about the local z axis at speed degrees per second; speed is read again
		// each frame, so it can be changed while running.
		vel = new Vector3(0, 0, speed);
		lr = GetComponent<LineRenderer>();
		// Ten vertices: vertex 0 is the caster, 9 is this effect, and 1 to 8 are jittered points
		// between them.
		lr.SetVertexCount(10);
		lr.SetWidth(0.5f, 0.8f);
		lr.SetColors(Color.magenta, Color.black);
	}
	
	// Update is called once per frame
	void Update () {
		
		vel.z = speed;
		transform.Rotate(vel*Time.deltaTime);
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0) {
			Destroy(gameObject);
		}
		
		// update lightning
		if (casterPos != Vector3.zero) {
			//set the start of the ball
			lr.SetPosition(0, casterPos);
			
			// randomly lerp the lightning between the ball and the player
			for (int j = 1; j < 9; j++) {
				// With a divisor of 6, any j above 6 gives a fraction over 1, and Lerp clamps it,
				// so points 6 to 8 all sit at the caster before jitter.
				Vector3 curPos = Vector3.Lerp(transform.position, casterPos, j / (9.0f - 3.0f));
				curPos.x += Random.Range(-0.3f, 0.9f);
				curPos.y += Random.Range(-0.6f, 0.6f);
				curPos.z += Random.Range(-0.4f, 0.9f);
				lr.SetPosition(j, curPos);
			}
			
			// set the end of the ball
			lr.SetPosition(9, transform.position);
		}
	}
	
	/**
	 * Set the caster's position to the top of their head
	 */
	public void StartResurrect(Vector3 casterPosition) {
		// This sets an absolute height, not an offset from the caster's position.
		casterPosition.y = 0.9f;
		casterPos = casterPosition;
	}
}
