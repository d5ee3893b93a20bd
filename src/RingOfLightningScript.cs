using UnityEngine;

public class RingOfLightningScript : MonoBehaviour
{
	private Vector3 rotateVelocity;
	private float cooldown = 0.5f, timer, hitTime;
	private GameObject parent;
	CombatSystemScript.DamageInfo di;
	
	// Use this for initialization
	void Start ()
	{
		rotateVelocity = new Vector3(0, 200, 0);
		timer = cooldown;
	}
	
	/// <summary>
	/// Must be called before the first Update, which reads the parent's collider.
	/// </summary>
	public void StartRing(GameObject _parent, int _damage)
	{
		parent = _parent;
		
		di.damage = _damage;
		di.isCritical = false;
		di.knockback = 0.0f;
		di.type = CombatSystemScript.damageType.LIGHTNING;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position = parent.collider.bounds.center;
		transform.Rotate(rotateVelocity * Time.deltaTime);
		
		// The timer is clamped at 0 so the exact checks can hit it. It stays 0 until a physics
		// step hits, so enemies are hit every 0.5 s whatever the frame rate.
		timer = Mathf.Max(0, timer - Time.deltaTime);
	}
	
	//Hits enemies: each enemy inside on the physics step that finds the timer at 0
	void OnTriggerStay (Collider other)
	{
		if((timer == 0 || Time.time == hitTime) && other.gameObject.tag == "Enemy")
		{
			timer = cooldown;
			hitTime = Time.time;
			other.gameObject.SendMessage("ApplyDamage", di);
			Instantiate(Resources.Load("Lightning Hit Effect"), other.bounds.center, Quaternion.identity);
		}
	}
}
