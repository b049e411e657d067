// Stand-in for the X-WeaponTrail effect plugin's Xft.XWeaponTrail (a sword trail renderer): inert,
// there is no rendering here.
using UnityEngine;

namespace Xft
{
    public class XWeaponTrail : MonoBehaviour
    {
        public void Activate()
        {
        }

        public void StopSmoothly(float fadeTime)
        {
        }
    }
}
