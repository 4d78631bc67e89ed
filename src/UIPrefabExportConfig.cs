/*
 * Component holding an export folder path, default "Assets", and an editor scene path.
 */
using UnityEngine;
public class UIPrefabExportConfig : MonoBehaviour
{
    public string exportPath = "Assets";
    public string editorScenePath = string.Empty;
}
