using UnityEngine;

/// <summary>
/// A Unity sprite drawn as a mesh; its material is the one its renderer draws with.
/// </summary>
public class U2DSpriteMesh : MonoBehaviour
{
    public Material material
    {
        get
        {
            Renderer meshRenderer = GetComponent<Renderer>();
            return meshRenderer != null ? meshRenderer.sharedMaterial : null;
        }
    }
}
