/*
 * Smooths frame time with an exponential moving average weighted 0.1 and reports its reciprocal as
 * FPS.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    private static float s_deltaTime = 0.0f;

    void Update()
    {
        s_deltaTime += (Time.unscaledDeltaTime - s_deltaTime) * 0.1f;
    }

    public static float FPS()
    {
        return (1.0f / s_deltaTime);
    }
}
