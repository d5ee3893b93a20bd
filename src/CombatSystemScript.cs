/*
 * Holds shared damage types, popup colours and the DamageInfo struct that attackers fill in and
 * send with ApplyDamage messages; as a struct, DamageInfo is copied whenever it is passed.
 */
using UnityEngine;

public class CombatSystemScript : MonoBehaviour 
{
	public enum damageType
	{
		BASIC,
		LIGHTNING,
		FIRE,
		COLD
	};
	
	public struct DamageColors
	{
		public static Color baseColor = Color.white;
		public static Color critColor = Color.yellow;
		public static Color fireColor = new Color(1, 0.6f, 0, 1);
		public static Color lightningColor = new Color(1, 1, 0.5f, 1);
		public static Color coldColor = new Color(0.5f, 1, 1, 1);
	};

	public struct DamageInfo
	{
		public int damage;
		public damageType type;
		public bool isCritical;
		public float knockback;
	};
}
