/*
 * Drives a car's skin panel, where each SkinContainer row has a preview toggle, an equip toggle
 * and a buy button, and every skin change goes to CarSelectHandler.instance.ChangeSkin. The toggle
 * code treats skin 0 as the default and maps skin n to row n - 1, while prices and preview images
 * use each row's SkinIndex. Enabling the panel clears and then rebuilds toggle and button state.
 * Disabling it returns a purchased car to its stored skin when the selected skin is not its
 * current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CarSkinPanel : MonoBehaviour
{
    public Sprite CoinSprite;
    public Sprite TicketSprite;
    public List<SkinColorContainer> SkinContainers;
    public ToggleGroup PreviewToggleGroup;
    public ToggleGroup EquipToggleGroup;
    public GameObject SkinsMask;

    private CarSelectHandler csh { get { return CarSelectHandler.instance; } }

    private void OnEnable()
    {
        ResetToggle();
        CheckCurrentSkins();
    }

    private void OnDisable()
    {
        if (PlayerProgression.PurchasedCars.Any(x => x.Code == GameManager.selectedCar.Code))
        {
            if (!csh.IsCurrentSkin(csh.SelectedSkin, GameManager.selectedCar.Code))
            {
                // TryParse leaves 0 when the stored Skin text is not a number, so the car falls
                // back to skin 0.
                int intParseHolder = 0;
                int.TryParse(PlayerProgression.PurchasedCars.Find(x => x.Code == GameManager.selectedCar.Code).Skin, out intParseHolder);
                ChangeSkin(intParseHolder);
            }
        }
    }

    public void ActiveButtons(bool paramValue)
    {
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            SkinContainers[i].SkinBuyButton.SetActive(paramValue);
        }
    }

    public void ChangeSkin(int index)
    {
        CarSelectHandler.instance.ChangeSkin(index);
    }

    /// <summary>
    /// Clicking the selected skin again reverts to skin 0 and clears all toggles. Otherwise the
    /// skin is selected and, because previews is true and equips is false, only its preview toggle
    /// is switched on.
    /// </summary>
    public void EquipSkin(int index)
    {
        if (CarSelectHandler.instance.SelectedSkin == index)
        {
            ChangeSkin(0);
            ResetToggle();
        }
        else
        {
            ChangeSkin(index);
            MatchToggles(index, true, false); //preview - - - equip
        }
    }

    /// <summary>
    /// Here equips is true, so only the equip toggle can turn on, and only if IsCurrentSkin accepts
    /// the skin for the selected car.
    /// </summary>
    public void PreviewSkin(int index)
    {
        if (CarSelectHandler.instance.SelectedSkin == index)
        {
            ChangeSkin(0);
            ResetToggle();
        }
        else
        {
            ChangeSkin(index);
            MatchToggles(index, false, true); //preview - - - equip
        }
    }

    private void ResetToggle()
    {
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            SkinContainers[i].PreviewToggleSprite.GetComponent<Toggle>().isOn = false;
        }
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            SkinContainers[i].EquipButton.GetComponent<Toggle>().isOn = false;
        }
    }

    private void MatchToggles(int index, bool previews = false, bool equips = false)
    {
        // Turns the 1-based skin number into a row position, so index must be at least 1: skin 3
        // maps to SkinContainers[2].
        index--;

        if (equips)
        {
            CarSelectHandler _csh = CarSelectHandler.instance;
            if (_csh.IsCurrentSkin(index + 1, GameManager.selectedCar.Code))
            {
                SkinContainers[index].EquipButton.GetComponent<Toggle>().isOn = true;
            }
        }

        if (previews)
        {
            SkinContainers[index].PreviewToggleSprite.GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// Tries both toggles, so the preview toggle turns on and the equip toggle follows
    /// IsCurrentSkin.
    /// </summary>
    public void BuySkin(int index)
    {
        ChangeSkin(index);
        MatchToggles(index, true, true);
    }

    public void SetSkinsForSelectedCar()
    {
    }

    public void SelectSkinButtonClick(int paramIndex)
    {
        CarSelectHandler.instance.ChangeSkin(paramIndex);
    }

    private void CheckCurrentSkins()
    {
        string _carCode = GameManager.selectedCar.Code;
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            // Each row shows exactly one of its buy and equip buttons, chosen by IsCurrentSkin for
            // skin i + 1.
            SkinContainers[i].SkinBuyButton.SetActive(!csh.IsCurrentSkin(i + 1, _carCode));
            SkinContainers[i].EquipButton.SetActive(csh.IsCurrentSkin(i + 1, _carCode));
        }
        // Skin 0 has no row, so only skins 1 and up get their toggles switched on.
        if (CarSelectHandler.instance.SelectedSkin > 0)
        {
            SkinContainers[CarSelectHandler.instance.SelectedSkin - 1].EquipButton.GetComponent<Toggle>().isOn = true;
            SkinContainers[CarSelectHandler.instance.SelectedSkin - 1].PreviewToggleSprite.GetComponent<Toggle>().isOn = true;
        }
    }

    public void SetSkinPanel(string carCode, bool paramForceHide = false)
    {
        ResetToggle();
        // Boss cars, or a forced hide, cover the skins with the mask and skip the button refresh;
        // previews and prices are updated either way.
        if (paramForceHide || csh.GetCarValuesWithCarcode(carCode).BossCar) //İf the car is boss or otherwise this mask will cover for no reason...
        {
            SkinsMask.SetActive(true);            
        }
        else
        {
            SkinsMask.SetActive(false);
            CheckCurrentSkins();
        }

        UpdateSkinPreviews(carCode);
        UpdateSkinPrices(carCode);
    }

    private void UpdateSkinPrices(string paramCarCode)
    {
        Car _car = CarSelectHandler.instance.GetCarValuesWithCarcode(paramCarCode);
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            int _skinIndex = SkinContainers[i].SkinIndex;

            // A car not in PurchasedCars gets no update, so its rows keep their old text and icon.
            if (PlayerProgression.PurchasedCars.Any(x => x.Code == paramCarCode))
            {
                CarData _pc = PlayerProgression.PurchasedCars.Find(x => x.Code == paramCarCode);
                if (_pc.OwnSkins.Contains(_skinIndex))
                {
                    SkinContainers[i].PriceText.text = "Owned";
                    SkinContainers[i].CurrencyImage.enabled = false;
                }
                else
                {
                    SkinContainers[i].CurrencyImage.enabled = true;
                    // x is the coin price and y the ticket price, formatted with no decimals:
                    // (1500, 0) shows "1500" with CoinSprite, and (0, 5) shows "5" with
                    // TicketSprite.
                    if (_car.SkinPrices[_skinIndex].x > 0)
                    {
                        SkinContainers[i].PriceText.text = _car.SkinPrices[_skinIndex].x.ToString("F0");
                        SkinContainers[i].CurrencyImage.sprite = CoinSprite;
                    }
                    else
                    {
                        SkinContainers[i].PriceText.text = _car.SkinPrices[_skinIndex].y.ToString("F0");
                        SkinContainers[i].CurrencyImage.sprite = TicketSprite;
                    }
                }
            }
        
        }
    }

    private void UpdateSkinPreviews(string paramCarCode)
    {
        Car _car = CarSelectHandler.instance.GetCarValuesWithCarcode(paramCarCode);
        for (int i = 0; i < SkinContainers.Count; i++)
        {
            int _skinIndex = SkinContainers[i].SkinIndex;
            // A row keeps its previous sprite when the car has no sprite at that SkinIndex.
            if (_car.SkinSprites.Length > _skinIndex && _car.SkinSprites[_skinIndex] != null)
            {
                SkinContainers[i].SkinPreviewImage.sprite = _car.SkinSprites[_skinIndex];
            }
        }
    }
}
