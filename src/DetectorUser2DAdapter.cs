/*
 * Answers every detection callback (attacks made or taken, touches and raycasts) with nothing but
 * an error log under the DetectorUser tag, so any notification sent here shows up in the log
 * instead of being handled.
 */
using UnityEngine;
namespace SYDENOR
{
    public class DetectorUser2DAdapter : DetectorUser2D
    {
        public void OnAttack(Detector2D self, Detector2D other)
        {
            SLog.Error("DetectorUser", "no user !");
        }

        public void OnAttackOther(Transform other, string tag)
        {
            SLog.Error("DetectorUser", "no user !");
        }

        public void OnTouchOther(Transform other, string tag)
        {
            SLog.Error("DetectorUser", "no user !");
        }

        public void OnUnderAttack(Detector2D self, Detector2D other)
        {
            SLog.Error("DetectorUser", "no user !");
        }

        /// <summary>
        /// This raycast callback alone receives the other party as a DetectorUser2D rather than a
        /// Detector2D.
        /// </summary>
        public void OnRaycast(DetectorUser2D other, RaycastHit2D info)
        {
            SLog.Error("DetectorUser", "no user !");
        }

        public void OnRaycastHit(Detector2D other, RaycastHit2D info)
        {
            SLog.Error("DetectorUser", "no user !");
        }
    }
}
