/*
 * Swaps a block's three sprites to match a color. Awake caches the attribute component and the
 * idle, drop and ready renderers, so SetColor depends on it having run first.
 */
using UnityEngine;

public class RandomBox_Block : MonoBehaviour
{
    private HexaObjectAttribute hexaObjectAttribute;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer dropRenderer;
    private SpriteRenderer ReadyRenderer;
    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
        spriteRenderer = GetComponent<HexaObject>().IdleObj.GetComponent<SpriteRenderer>();
        dropRenderer = GetComponent<HexaObject>().objImg.GetComponent<SpriteRenderer>();
        ReadyRenderer = GetComponent<HexaObject>().readyObjImg.GetComponent<SpriteRenderer>();
    }

    public void SetColor(HexaObjectDefine.ColorType colorType)
    {
        // White and None leave both the stored color and the sprites unchanged.
        if (colorType == HexaObjectDefine.ColorType.White || colorType == HexaObjectDefine.ColorType.None)
        {
            return;
        }
        hexaObjectAttribute.colorType = colorType;
        // The index is the color's integer value minus one, so the color numbered 1 uses element 0
        // of randomBoxImage.
        spriteRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
        dropRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
        ReadyRenderer.sprite = ImageManager.Instance.randomBoxImage[(int)colorType - 1];
    }
}
