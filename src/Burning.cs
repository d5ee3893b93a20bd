/*
 * Deals fire damage to the object it is attached to: once when StartBurning is called, then every
 * second, and it removes itself after 5 seconds. The player receives a plain int through
 * ApplyDamage, while any other object receives a full DamageInfo.
 */
using UnityEngine;

public class Burning : MonoBehaviour {

    CombatSystemScript.DamageInfo di;
    float duration = 5;
    float tickTimer;
    float tickDelay = 1f;
    float lifetime;

	// Use this for initialization
	void Start ()
    {
	
	}

    public void StartBurning(int _damage)
    {
        di.type = CombatSystemScript.damageType.FIRE;
        di.isCritical = false;
        di.knockback = 0;
        // Each tick deals at least 1 damage, even when 0 or a negative value is passed.
        di.damage = Mathf.Max(1, _damage);
        DamageTick();
    }
	
	// Update is called once per frame
	void Update ()
    {
        lifetime += Time.deltaTime;
        tickTimer += Time.deltaTime;
        if (tickTimer >= tickDelay)
        {
            DamageTick();
        }
        if (lifetime >= duration)
            Destroy(this);
	}
    
    void DamageTick()
    {
        GameObject fire = Instantiate(Resources.Load("Burning Effect"), transform.position, Quaternion.identity) as GameObject;
        fire.transform.parent = transform;
        fire.transform.position = gameObject.collider.bounds.center;
        if (gameObject.name == "Player")
            gameObject.SendMessage("ApplyDamage", di.damage);
        else
            gameObject.SendMessage("ApplyDamage", di);
        tickTimer = 0;
    }
}
