// Stand-in for an effects package's FadeInOutLight component (drives a light's fade by itself): empty,
// only probed with GetComponent.
using UnityEngine;

public class FadeInOutLight : MonoBehaviour
{
}
