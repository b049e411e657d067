// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Grayscale (camera image
// effect): inert, only toggled through enabled; there is no rendering here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour
    {
    }
}
