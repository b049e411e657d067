/*
 * While enabled, this object's camera renders through XRayShader, matched by the XRay tag;
 * disabling it restores the normal shaders.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XRayReplacement : MonoBehaviour
{
    public Shader XRayShader;

    void OnEnable()
    {
        GetComponent<Camera>().SetReplacementShader(XRayShader, "XRay");
    }

    void OnDisable()
    {
        GetComponent<Camera>().ResetReplacementShader();
    }
}
