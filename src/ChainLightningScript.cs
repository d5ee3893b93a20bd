/*
 * Moves a lightning bolt toward one enemy and, on touching it, deals lightning damage. It then
 * either ends or clones itself toward a new enemy in range, until currentCount reaches jumpCount.
 * Each struck enemy gets a HitByLightning component, which keeps later jumps from choosing it
 * again. A LineRenderer draws a jittered line from the previous target to the current one.
 */
using UnityEngine;
using System.Collections;

public class ChainLightningScript : MonoBehaviour 
{
	public float range = 3;
    public int jumpCount = 3;
    public int currentCount;
    public float speed = 10;    
    public float killTimer = 1;
    float life;
    public GameObject target;
    Transform prevTarget;
    CombatSystemScript.DamageInfo di;
    LineRenderer lr;

	// Use this for initialization
	void Start () 
    {
        lr = GetComponent<LineRenderer>();
        lr.SetVertexCount(6);
        lr.SetWidth(0.2f, 0.2f);
	}
	
	// Update is called once per frame
	void Update () 
    {
        life += Time.deltaTime;
        // With no target, the bolt lives until 0.5 seconds have passed and then removes itself;
        // the return skips drawing and movement.
        if (target == null && life > .5f)
        {
            Destroy(gameObject);
        }
        if (target == null) return;
        if (prevTarget != null)
        {
            lr.SetPosition(0, prevTarget.gameObject.collider.bounds.center);
            // Vertices 0 and 5 sit on the two collider centers. Vertices 1 to 4 sit 0.25, 0.5,
            // 0.75 and 1 of the way along, each shifted randomly by up to 0.4 units on every axis,
            // so the line flickers every frame.
            for (int i = 1; i < 5; ++i)
            {
                Vector3 halfWayPoint = Vector3.Lerp(prevTarget.gameObject.collider.bounds.center, target.collider.bounds.center, i / 4f);
                halfWayPoint.x = halfWayPoint.x + Random.Range(-.4f, .4f);
                halfWayPoint.y = halfWayPoint.y + Random.Range(-.4f, .4f);
                halfWayPoint.z = halfWayPoint.z + Random.Range(-.4f, .4f);
                lr.SetPosition(i, halfWayPoint);
            }
            lr.SetPosition(5, target.collider.bounds.center);
        }
        Vector3 direction = target.collider.bounds.center - transform.position;
        direction.Normalize();
        transform.Translate(direction * speed * Time.deltaTime, Space.World);
	}
    
    /// <summary>
    /// Without this call, target stays null and Update destroys the bolt after 0.5 seconds. The
    /// enemy is marked as hit immediately, before the bolt reaches it.
    /// </summary>
    public void StartLightning(GameObject enemy, int damage, int jumps, int currentJumps = 0, Transform previousTarget = null)
    {
        di.damage = damage;
        di.isCritical = false;
        di.knockback = 0;
        di.type = CombatSystemScript.damageType.LIGHTNING;
        jumpCount = jumps;       
        target = enemy;
        target.AddComponent<HitByLightning>();
        prevTarget = previousTarget;
    }

    void NewJump()
    {
        System.Collections.ArrayList enemies = new System.Collections.ArrayList();
        GameObject[] everything = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < everything.Length; ++i)
        {
            if (everything[i].GetComponent<HitByLightning>() == null)
            {
                // Comparing squared distances avoids a square root; with range 3, enemies up to 9
                // squared units away qualify.
                if ((everything[i].transform.position - transform.position).sqrMagnitude <= range * range)
                    enemies.Add(everything[i]);
            }
        }
        if (enemies.Count > 0)
        {
            target = (GameObject)enemies[Random.Range(0, enemies.Count)];
            // The clone carries the jump on, while this bolt lingers for killTimer seconds;
            // clearing target stops this bolt from moving.
            GameObject go = Instantiate(gameObject, transform.position, Quaternion.identity) as GameObject;
            go.GetComponent<ChainLightningScript>().StartLightning(target, di.damage, jumpCount, currentCount, prevTarget);
            Destroy(gameObject, killTimer);
            target = null;
        }
        else Destroy(gameObject);
    }

	void OnTriggerStay(Collider other)
	{
		if (!other.gameObject.Equals(target))
			return;

		if (other.gameObject.tag != "Player")
		{
			other.gameObject.SendMessage("ApplyDamage", di);
            Instantiate(Resources.Load("Lightning Hit Effect"), other.transform.position, Quaternion.identity);
            currentCount++;
            prevTarget = target.transform;
            target = null;
            if (currentCount >= jumpCount)
            {
                Kill();
            }
            else
            {// this is finding a new target
                NewJump();
            }
		}
	}

    void Kill()
    {
        particleSystem.loop = false;
        gameObject.transform.collider.enabled = false;
        Destroy(gameObject, killTimer);
    }
}
