/*
 * Caches the block's HexaObjectAttribute on Awake; nothing else is done here.
 */
using UnityEngine;

public class PackBlock : MonoBehaviour
{
    HexaObjectAttribute hexaObjectAttribute;
    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
    }
}
