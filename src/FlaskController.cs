/*
 * Enums shared by the pickups: each Flask value is the argument a pickup sends with GainFlask, and
 * FlaskType names three flask groups.
 */
using UnityEngine;

public class FlaskController : MonoBehaviour {

    public enum Flask {
        ATTACK_SPEED,
        BASE_DAMAGE,
        MOVEMENT_SPEED,
        MAX_HEALTH,
        LIFE_REGEN,
        LIFESTEAL,
        CHAIN_LIGHTNING,
        FLAME_BREATH,
        CRITICAL_DAMAGE,
        CRITICAL_CHANCE,
        FIRE_SWORD,
        ICE_SHARDS,
        LIGHTNING_RING

    }
    public enum FlaskType {
        ATTACK,
        DEFENSE,
        SPECIAL
    }
}
