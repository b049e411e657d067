// Stand-in for the in-game log viewer plugin's Reporter component: inert, there is no GUI here.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
