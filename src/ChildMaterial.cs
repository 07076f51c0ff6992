/*
 * Forces every renderer under this object, its own included, to use this object's material each
 * frame, so changes to that material spread to the children.
 */
using UnityEngine;

public class ChildMaterial : MonoBehaviour
{
    Renderer[] childObjects;
    Material mainMaterial;
    private Renderer rend;

    void Start()
    {
        rend = GetComponent<Renderer>();
        childObjects = GetComponentsInChildren<Renderer>();
        mainMaterial = rend.material;
    }

    void Update()
    {
        foreach (var renderer in childObjects)
        {
            renderer.material = mainMaterial;
        }
    }
}
