/*
 * Sets a normal block's sprites from ImageManager's NormalBlock array by color index; SetColor
 * uses renderers that Awake caches from HexaObject's idle, drop and ready objects.
 */
using System;
using UnityEngine;
using static HexaObjectDefine;

public class NormalBlockSelector : MonoBehaviour
{
    HexaObjectAttribute hexaObjectAttribute;
    SpriteRenderer spriteRenderer;
    SpriteRenderer dropRenderer;
    SpriteRenderer ReadyRenderer;
    
    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
        ReadyRenderer = GetComponent<HexaObject>().readyObjImg.GetComponent<SpriteRenderer>();
    }

    public void SetColor (ColorType colorType)
    {
        // Value 0 sets only the idle sprite, to a random index 1 to 6 (Range's int maximum is
        // exclusive), leaving the stored color and other renderers unchanged.
        if ((int)colorType == 0)
        {
            spriteRenderer.sprite = ImageManager.Instance.NormalBlock[UnityEngine.Random.Range(1, 7)];
            return;
        }
        hexaObjectAttribute.colorType = colorType;
        spriteRenderer.sprite = ImageManager.Instance.NormalBlock[(int)colorType];
        dropRenderer.sprite = ImageManager.Instance.NormalBlock[(int)colorType];
        ReadyRenderer.sprite = ImageManager.Instance.NormalBlock[(int)colorType];
    }

}
