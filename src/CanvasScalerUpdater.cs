/*
 * Chooses whether a CanvasScaler matches width (0) or height (1) by comparing the screen's aspect
 * ratio with that of the scaler's reference resolution. It runs once on Awake, in edit mode as
 * well as play mode, and can be called again to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CanvasScalerUpdater : MonoBehaviour
{
    public CanvasScaler scaler;
    
    void Awake()
    {
        UpdateCanvasScaler();
    }
    
    public void UpdateCanvasScaler()
    {
        // Without an assigned scaler nothing is changed.
        if(scaler == null)
        {
            return;
        }

        float referenceRatio = 0;
        referenceRatio = GameUtils.CalcAspectRatio(scaler.referenceResolution.x, scaler.referenceResolution.y);

        float currentRatio = GameUtils.CalcAspectRatio(Screen.width, Screen.height);

        
        // If the current ratio exceeds the reference ratio, a landscape reference (x > y) matches
        // height and a portrait or square one matches width. Otherwise the choice flips.
        if (currentRatio > referenceRatio)
        {
            if (scaler.referenceResolution.x > scaler.referenceResolution.y)
            {
                scaler.matchWidthOrHeight = 1;
            }
            else
            {
                scaler.matchWidthOrHeight = 0;
            }
        }
        else
        {
            if(scaler.referenceResolution.x > scaler.referenceResolution.y)
            {
                scaler.matchWidthOrHeight = 0;
            }
            else
            {
                scaler.matchWidthOrHeight = 1;
            }
        }
    }
}
