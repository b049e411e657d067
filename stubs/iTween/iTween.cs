// Stand-in for the iTween plugin (global namespace): the camera shake the game asks for is
// inert here (no rendering).
using UnityEngine;

public static class iTween
{
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
    }
}
