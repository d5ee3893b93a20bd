using UnityEngine;

public class RingOfLightningScript : MonoBehaviour
{
	private Vector3 rotateVelocity;
	private float cooldown = 0.5f, timer;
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
		if(timer == 0)
		{
			timer = cooldown;
		}
		
		transform.position = parent.collider.bounds.center;
		transform.Rotate(rotateVelocity * Time.deltaTime);
		
		// The timer is clamped at 0 so the exact checks can hit it. It stays 0 until the next
		// Update resets it, so enemies are hit about every 0.5 s.
		timer = Mathf.Max(0, timer - Time.deltaTime);
	}
	
	//Hits enemies
	void OnTriggerStay (Collider other)
	{
		if(timer == 0 && other.gameObject.tag == "Enemy")
		{
			other.gameObject.SendMessage("ApplyDamage", di);
			Instantiate(Resources.Load("Lightning Hit Effect"), other.bounds.center, Quaternion.identity);
		}
	}
}
