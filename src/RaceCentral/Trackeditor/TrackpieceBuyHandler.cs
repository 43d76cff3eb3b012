/*
 * Runs the dialog for buying extra copies of the block selected in the track editor. OnEnable
 * reads the selection, resets the quantity to 1, renders the block's model into pieceImage, shows
 * the price, and subscribes BuySelectedBlock to a static click event that UI_BuyButtonClicked
 * raises; OnDisable clears that event. A purchase checks the cost against the player's coins,
 * records the spend, refreshes the stock labels, places the block at BlockPlace and saves the
 * track. If coins fall short, it saves the track and opens a ticket conversion dialog instead.
 */
using Bellaria.Azure;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using RaceCentral.Azure.Models;
using RaceCentral.Azure;
using RaceCentral.UI;

namespace RaceCentral.Trackeditor
{
    public class TrackpieceBuyHandler : MonoBehaviour
    {
        public delegate void BuyTrackpieceButtonEventHandler();
        /// <summary>
        /// Static, so all instances share it. OnDisable sets it to null, which drops every
        /// subscriber, not only this dialog's.
        /// </summary>
        public static event BuyTrackpieceButtonEventHandler OnBuyTrackpieceButtonClicked;

        public Text numText;
        public Text priceText;

        public int numOfPieces;

        public int buyingBlock;
        public int buyingBlockType;
        public GameObject pieceImage;
        public Button BuyButton;

        /// <summary>
        /// Grid cell index and rotation that BuySelectedBlock passes to placeBlockInGrid after a
        /// successful purchase.
        /// </summary>
        public int BlockPlace;
        public Quaternion BlockRotation = new Quaternion();
        /// <summary>
        /// True only between a successful OnEnable and OnDisable; it gates the spinning preview.
        /// </summary>
        private bool Initialized;

        private Block3dModelsControl ModelsControl
        {
            get { return TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>(); }
        }

        private void OnEnable()
        {
            // Without a manager, nothing is set up, no handler is subscribed and the preview does
            // not spin.
            if (TrackEditorManager.instance != null)
            {
                numOfPieces = 1;
                BuyButton.interactable = true;

                buyingBlock = TrackEditorManager.instance.selectedBlock;
                // Decoration mode also forces the manager's selected type to 2, so
                // BuySelectedBlock later picks the decoration labels to refresh.
                if (TrackEditorManager.instance.isDecorationMode)
                {
                    TrackEditorManager.instance.selectedBlock_type = 2;
                }
                buyingBlockType = TrackEditorManager.instance.selectedBlock_type;

                numText.text = numOfPieces.ToString();
                // 3D model to image
                ModelsControl.SetModelToUI(pieceImage, buyingBlock, buyingBlockType, true);
                UpdatePrice();

                // Because OnDisable nulls the event, each enable cycle leaves exactly one
                // subscription from this dialog.
                OnBuyTrackpieceButtonClicked += BuySelectedBlock;
                Initialized = true;
            }
        }

        private void Update()
        {
            if (Initialized)
                pieceImage.transform.Rotate(new Vector3(0, 0, 20 * Time.deltaTime));
        }

        private void OnDisable()
        {
            OnBuyTrackpieceButtonClicked = null;
            this.Initialized = false;
        }

        public void PlusButton()
        {
            // Together with MinusBUtton, this keeps the quantity between 1 and 10.
            if (numOfPieces < 10)
            {
                numOfPieces++;
                numText.text = numOfPieces.ToString();
                UpdatePrice();
            }
        }

        public void MinusBUtton()
        {
            if (numOfPieces > 1)
            {
                numOfPieces--;
                numText.text = numOfPieces.ToString();
                UpdatePrice();
            }

        }

        private void UpdatePrice()
        {
            int price = 0;
            // The per-block price comes from the table for the type code and is multiplied by the
            // quantity; for example, 3 pieces at 250 give 750. A block number past the table's end
            // logs an error and leaves the price at 0, and type codes other than 0 to 4 also give
            // 0.
            if (buyingBlockType == 0)
            {
                if (buyingBlock < Constants.AsphaltBlockPrice.Length)
                    price = numOfPieces * Constants.AsphaltBlockPrice[buyingBlock];
                else
                    Debug.LogError("Asphalt block price error! Block: " + buyingBlock);
            }
            else if (buyingBlockType == 1)
            {
                if (buyingBlock < Constants.GravelBlockPrice.Length)
                    price = numOfPieces * Constants.GravelBlockPrice[buyingBlock];
                else
                    Debug.LogError("Gravel block price error! Block: " + buyingBlock);
            }
            else if (buyingBlockType == 3)
            {
                if (buyingBlock < Constants.GraveyardBlockPrice.Length)
                    price = numOfPieces * Constants.GraveyardBlockPrice[buyingBlock];
                else
                    Debug.LogError("Graveyard block price error! Block: " + buyingBlock);
            }
            else if (buyingBlockType == 4)
            {
                if (buyingBlock < Constants.WinterBlockPrice.Length)
                    price = numOfPieces * Constants.WinterBlockPrice[buyingBlock];
                else
                    Debug.LogError("Winter block price error! Block: " + buyingBlock);
            }
            else if (buyingBlockType == 2)
            {
                if (buyingBlock < Constants.DecorationBlockPrice.Length)
                    price = numOfPieces * Constants.DecorationBlockPrice[buyingBlock];
                else
                    Debug.LogError("Decoration block price error! Block: " + buyingBlock);
            }

            // "n0" formats with group separators and no decimals in the current culture.
            priceText.text = price.ToString("n0");
            priceText.color = Color.white;
            BuyButton.interactable = true;
        }

        public void UI_BuyButtonClicked()
        {
            // Raises the static event that OnEnable set to BuySelectedBlock; after OnDisable has
            // run, the event is null.
            OnBuyTrackpieceButtonClicked();
        }

        public void BuySelectedBlock()
        {
            BuyButton.interactable = false;

            TrackEditorUIManager.instance.ToggleBuyPieceMenu(false);
            // The charge here comes from the manager's GetBlockPrice, not from the Constants
            // tables that UpdatePrice displays.
            int price = TrackEditorManager.instance.GetBlockPrice(buyingBlock) * numOfPieces;

            // Having exactly the price in coins is enough to buy.
            if (price <= PlayerProgression.Coins)
            {
                PlayerProgression.AddNewTrackBlock(buyingBlock, buyingBlockType, numOfPieces);
                PlayerProgression.UpdateStats(new StatsTransaction(-(TrackEditorManager.instance.GetBlockPrice(buyingBlock)) * numOfPieces, 0, 0, 0),
                    StatsChangeType.UsedCurrency,
                    Item.TrackBlock
                );

                if (TrackEditorManager.instance.selectedBlock_type != 2)
                {
                    // Labels are refreshed after the inventory change and before the block is
                    // placed, for the current theme or for decorations.
                    TrackEditorManager.instance.BlockUsingHandler.RefreshBlockNums(TrackEditorManager.instance.BlockObjectsAsphalt, TrackEditorManager.instance.selectedTheme);
                }
                else
                {
                    TrackEditorManager.instance.BlockUsingHandler.RefreshBlockNums(TrackEditorManager.instance.BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                }
                TrackEditorManager.instance.placeBlockInGrid(this.BlockPlace, this.BlockRotation);


                TrackEditorManager.instance.SaveTrack();
            }
            else
            {
                TrackEditorManager.instance.SaveTrack();
                
                // The shortfall is passed to the dialog; for example, a price of 900 with 700
                // coins gives 200.
                int fail = price - PlayerProgression.Coins;

                UIDialogManager.instance.ToggleTicketConvert(true, fail);
            }
        }
    }
}
