using UnityEngine;

public class DontMaptool : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        // Survives scene loads, so this object is never destroyed when scenes change.
        DontDestroyOnLoad(gameObject);
    }
}
