/*
 * Widens an orthographic camera's view when the screen's aspect value exceeds the preferred one,
 * and otherwise resets it to defaultOrthoSize. It runs on Awake, in the editor too, and whenever
 * UpdateOrthoSize is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthoGraphicCameraUpdater : MonoBehaviour
{
    public Camera camera;

    [SerializeField] float perferWidth;
    [SerializeField] float perferHeight;

    [SerializeField] float defaultOrthoSize;
    

    void Awake()
    {
        UpdateOrthoSize();  
    }

    public void UpdateOrthoSize()
    {
        if (camera == null)
            return;

        if (!camera.orthographic)
            return;

        float perferAspectRatio = GameUtils.CalcAspectRatio(perferWidth, perferHeight);
        float scaledAspectRatio = GameUtils.CalcAspectRatio(Screen.width, Screen.height);


        // Size scales by the ratio of the two values from CalcAspectRatio: a screen value 1.5
        // times the preferred one gives 1.5 × defaultOrthoSize.
        if(scaledAspectRatio > perferAspectRatio)
        {
            camera.orthographicSize = scaledAspectRatio / perferAspectRatio * defaultOrthoSize;
        }
        else
        {
            if(camera.orthographicSize != defaultOrthoSize)
                camera.orthographicSize = defaultOrthoSize;
        }
    }
}
