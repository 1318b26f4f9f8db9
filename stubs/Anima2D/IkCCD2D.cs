// Stand-in for Anima2D's IK (the real package cannot run here): a one-bone limb on a character's rig
// that, each frame after the animation, turns its bone so that the bone's x axis points at the target
// (the IK effector that the game moves).
using System;
using UnityEngine;

namespace Anima2D
{
    public class IkCCD2D : MonoBehaviour
    {
        /// <summary>The effector the bone points at.</summary>
        public Transform target;

        private void LateUpdate()
        {
            var to = target.position - transform.position;
            transform.rotation = Quaternion.Euler(0, 0, (float)Math.Atan2(to.y, to.x) * Mathf.Rad2Deg);
        }
    }
}
