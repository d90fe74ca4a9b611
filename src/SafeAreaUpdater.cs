/*
 * Fits a RectTransform to the screen's safe area by turning the safe-area rectangle into
 * normalized anchors. It runs once on Awake with the live Screen values, or on demand with
 * explicit sizes.
 */
using UnityEngine;

public class SafeAreaUpdater : MonoBehaviour {

	public RectTransform rectTransform;

	void Awake()
	{
		UpdateSafeArea();
	}

	void UpdateSafeArea()
	{	
		UpdateSafeArea(Screen.width, Screen.height, Screen.safeArea);
	}

	public void UpdateSafeArea(float screenWidth, float screenHeight, Rect safeArea, bool forceUpdate = false)
	{
		if (rectTransform == null)
		{
			return;
		}

		// Anchors are fractions of the screen. With a 1125x2436 screen and a safe area at x=0,
		// y=102, w=1125, h=2202, anchorMin is (0, 0.042) and anchorMax is (1, 0.946).
		Vector2 anchorMin = new Vector2(safeArea.x / screenWidth, safeArea.y / screenHeight);
        Vector2 anchorMax = new Vector2((safeArea.x + safeArea.width) / screenWidth,
                                        (safeArea.y + safeArea.height) / screenHeight);

        float curScreenRatio = GameUtils.CalcAspectRatio(screenWidth, screenHeight);
        float safeAreaRatio = GameUtils.CalcAspectRatio(safeArea.width, safeArea.height);
        // When CalcAspectRatio gives roughly equal values for the screen and the safe area, the
        // anchors are left untouched unless forceUpdate is set.
        if (Mathf.Approximately(curScreenRatio, safeAreaRatio) && forceUpdate == false)
        {
        	return;	
        }

        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
	}
}
