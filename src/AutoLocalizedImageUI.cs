/*
 * At Start, swaps in the sprite and anchored position for the current language type from parallel
 * arrays, and sizes the rect to the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLocalizedImageUI : MonoBehaviour
{
    public Vector2[] vPos;

    public Sprite[] sprLocs;

    void Start()
    {
        Sprite spr = sprLocs[(int)LocalizedDiscription.eType];
        GetComponent<Image>().overrideSprite = spr;
        GetComponent<RectTransform>().sizeDelta = spr.textureRect.size;
        GetComponent<RectTransform>().anchoredPosition = vPos[(int)LocalizedDiscription.eType];
    }
}
