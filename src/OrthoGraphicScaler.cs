/*
 * Scales this object's transform uniformly from the ratio between the screen and preferred aspect
 * values, once on Awake (in the editor too), and only while the main camera is orthographic.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthoGraphicScaler : MonoBehaviour
{
    [SerializeField] float perferWidth;
    [SerializeField] float perferHeight;

    [SerializeField] float defaultScale = 1f;
    [SerializeField] bool matchToHeight = true;

    void Awake()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        if (Camera.main == null)
            return;

        if (!Camera.main.orthographic)
            return;

        float perferAspectRatio = GameUtils.CalcAspectRatio(perferWidth, perferHeight);
        float scaledAspectRatio = GameUtils.CalcAspectRatio(Screen.width, Screen.height);


        // With screen and preferred values of 1.5 and 1.0 and defaultScale 2, matchToHeight gives
        // 2 × 1.5 = 3, and otherwise 2 / 1.5 ≈ 1.33.
        if(scaledAspectRatio > perferAspectRatio)
        {
            if(matchToHeight)
                transform.localScale = Vector3.one * defaultScale * (scaledAspectRatio / perferAspectRatio);
            else
                transform.localScale = Vector3.one * defaultScale * (perferAspectRatio / scaledAspectRatio);
        }
        else
        {
            transform.localScale = Vector3.one * defaultScale;
        }
    }
        

}
