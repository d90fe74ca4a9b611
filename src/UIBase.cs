/*
 * Each time it is enabled, marks its object as not saved by the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIBase : MonoBehaviour
{
    void OnEnable()
    {
        gameObject.hideFlags = HideFlags.DontSaveInEditor;
    }
}
