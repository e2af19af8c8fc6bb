/*
 * Wraps a TextMesh and its MeshRenderer, applying sortingLayerName and sortingOrder to the
 * renderer at Start. The Enabled, fontSize and text properties pass through to the cached
 * components. Before Start caches them, the getters return false, 0 and an empty string, and the
 * setters do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class CustomTextMesh : MonoBehaviour
{
    MeshRenderer meshRenderer = null;
    TextMesh mesh = null;

    public string sortingLayerName = "";
    public int sortingOrder = 0;


    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        mesh = GetComponent<TextMesh>();

        if (meshRenderer != null) {
            meshRenderer.sortingLayerName = sortingLayerName;
            meshRenderer.sortingOrder = sortingOrder;
        }
    }

    public bool Enabled
    {
        get {
            if (meshRenderer != null) return meshRenderer.enabled;
            return false;
        }
        set {
            if (meshRenderer != null)
                meshRenderer.enabled = value;
        }
    }

    public int fontSize {
        get {
            if (mesh != null) return mesh.fontSize;
            return 0;
        }
        set {
            if (mesh != null) mesh.fontSize = value;
        }
    }

    public string text {
        get {
            if (mesh != null) return mesh.text;
            return "";
        }
        set {
            if (mesh != null) mesh.text = value;
        }
    }
}
