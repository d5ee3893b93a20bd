// Stand-in for the weapon-trail effect of an effects package outside this project (not its code):
// Activate and Deactivate only switch whether the trail is drawn.
using UnityEngine;

namespace Xft
{
    public class XWeaponTrail : MonoBehaviour
    {
        public bool drawn;

        public void Activate() { drawn = true; }

        public void Deactivate() { drawn = false; }
    }
}
