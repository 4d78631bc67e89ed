/*
 * Each time the object is enabled, loads the texture at the serialized path into the sibling
 * UITexture through BuilderFactory.
 */
using UnityEngine;
using UI;
[RequireComponent(typeof(UITexture))]
public class UITextureAutoSetter : MonoBehaviour
{
    [SerializeField] private string _texturePath;
    
    void OnEnable()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture)
        {
            BuilderFactory.Instance.HandyBuild(texture, _texturePath, null, true, true, string.Empty);
        }
    }
}
