/*
 * Short-lived fire effect that follows its caster. StartFireBreath stores the caster and sets half
 * the caster's damage as fire damage. It then applies that damage once to enemies ahead and in
 * range, and schedules destruction after one particle lifetime. Until then, Update keeps the
 * effect on the caster's position and rotation.
 */
using UnityEngine;

public class FlameBreathScript : MonoBehaviour {
    private CombatSystemScript.DamageInfo di;
    GameObject parent;
    float range = 4.0f;
    float angle = 0.7f;

	// Use this for initialization
	void Start () {
        di.type = CombatSystemScript.damageType.FIRE;
        di.knockback = 0;
        di.isCritical = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (parent != null) {
            gameObject.transform.rotation = parent.transform.rotation;
            gameObject.transform.position = parent.transform.position;
        }
	}

    public void StartFireBreath(GameObject caster, CombatSystemScript.DamageInfo casterDI) {
        parent = caster;

        di.damage = casterDI.damage / 2;
        // The type is set here as well as in Start, so the info sent by ApplyBurning is fire even
        // if Start has not yet run.
        di.type = CombatSystemScript.damageType.FIRE;

        ApplyBurning();

        Destroy(gameObject, particleSystem.startLifetime);
    }

    void ApplyBurning() {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies) {
            if (IsWithinAngle(enemy.transform.position, angle)) {
                // Range is compared squared, 4 * 4 = 16. Burning is added only to enemies without
                // one, at half of di.damage.
                if ((enemy.transform.position - parent.transform.position).sqrMagnitude < range * range) {
                    enemy.SendMessage("ApplyDamage", di);

                    if (enemy.GetComponent<Burning>() == null) {
                        enemy.AddComponent<Burning>();
                        enemy.GetComponent<Burning>().StartBurning(di.damage / 2);
                    }
                }
            }
        }
    }

    bool IsWithinAngle(Vector3 v, float angle) {
        // Tests the point's local z, its offset along the caster's forward axis, against angle.
        // Nothing is normalized, so a point at local (0, 0, 2) passes and one at (3, 0, 0.5)
        // fails.
        return (Vector3.Dot(Vector3.forward, parent.transform.InverseTransformPoint(v)) > angle);
    }
}
