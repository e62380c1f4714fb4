/*
 * Makes its camera draw objects with XRayShader, matched by the XRay shader tag, in edit mode as
 * well.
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
}
