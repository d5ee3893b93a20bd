/*
 * A cold-damage shard that SpawnIceShard must set up after spawning. It flies straight and passes
 * through the targets it damages. It ends on walls, floors or the boss door, or after duration
 * seconds.
 */
using UnityEngine;

public class IceShardScript : MonoBehaviour {

	public const float duration = 0.75f;

	private string casterTag;
	private float lifetime;
	private CombatSystemScript.DamageInfo di;

	public float speed = 20.0f;
	

	// Use this for initialization
	void Start () {
	}

	public void SpawnIceShard(int _damage, Vector3 _direction, string _casterTag)
	{
		casterTag = _casterTag;

		rigidbody.velocity = _direction * speed;

		transform.Rotate(0, 0, 90);

		di.damage = _damage;
		di.isCritical = false;
		di.knockback = 0.0f;
		di.type = CombatSystemScript.damageType.COLD;
	}
	
	// Update is called once per frame
	void Update () {
		lifetime += Time.deltaTime;
		if(lifetime > duration)
		{
			Kill();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(casterTag == "Player" && other.gameObject.tag == "Enemy")
		{
			other.gameObject.SendMessage("ApplyDamage", di);
		}
		else if(casterTag == "Enemy" && other.gameObject.tag == "Player")
		{
			// Players are sent only the integer damage, while enemies get the whole DamageInfo.
			other.gameObject.SendMessage("ApplyDamage", di.damage);
		}
		else if(other.gameObject.tag == "Wall" || other.gameObject.tag == "Floor" || other.gameObject.tag == "BossDoor")
		{
			Kill();
		}
	}

	private void Kill()
	{
		light.enabled = false;
		renderer.enabled = false;
		collider.enabled = false;
		particleSystem.enableEmission = false;
		// Light, renderer and collider turn off at once, but destruction waits startLifetime so
		// emitted particles can finish.
		Destroy(gameObject, particleSystem.startLifetime);
	}
}
