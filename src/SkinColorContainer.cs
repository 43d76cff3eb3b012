using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI of one car skin in the skin panel: preview, price and its buy and equip buttons.
/// </summary>
[Serializable]
public class SkinColorContainer
{
    public int SkinIndex;
    public GameObject EquipButton;
    public GameObject PreviewToggleSprite;
    public GameObject SkinBuyButton;
    public Image CurrencyImage;
    public Image SkinPreviewImage;
    public Text PriceText;
}
