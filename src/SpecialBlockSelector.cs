/*
 * Sets a special block's type and color and gives it a matching sprite. Awake caches the attribute
 * component and the idle, drop and ready renderers, so SetTypeAndColor depends on it having run
 * first. All three renderers then get one sprite from SpecialBlock.
 */
using UnityEngine;

public class SpecialBlockSelector : MonoBehaviour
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

    public void SetTypeAndColor(HexaObjectDefine.BlockType blockType ,HexaObjectDefine.ColorType colorType)
    {
        // Both values are stored before the White check, so a White block takes the new type and
        // color but keeps its old sprites.
        hexaObjectAttribute.blockType = blockType;
        hexaObjectAttribute.colorType = colorType;

        if (colorType == HexaObjectDefine.ColorType.White)
        {
            return;
        }

        if (blockType == HexaObjectDefine.BlockType.Rainbow)
        {
            // Rainbow uses element 48 whatever the color.
            spriteRenderer.sprite = ImageManager.Instance.SpecialBlock[48];
            dropRenderer.sprite = ImageManager.Instance.SpecialBlock[48];
            ReadyRenderer.sprite = ImageManager.Instance.SpecialBlock[48];
        }
        else
        {
            // Each block type spans eight slots: type value 2 with color value 3 gives 2*8+3 = 19.
            spriteRenderer.sprite = ImageManager.Instance.SpecialBlock[((int)blockType * 8) + (int)colorType];
            dropRenderer.sprite = ImageManager.Instance.SpecialBlock[((int)blockType * 8) + (int)colorType];
            ReadyRenderer.sprite = ImageManager.Instance.SpecialBlock[((int)blockType * 8) + (int)colorType];
        }


    }
}
