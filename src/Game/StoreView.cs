/*
 * Drives one in-world store stand. Init gets the services and shows or hides a lock bubble by
 * comparing the player's count of currency 3 with the store's AccessLikes, then fills each holder
 * transform with one store item. Player trigger enter and exit, or OpenHide, fire the Enter and
 * Exit animator triggers and sounds. Each inventory sync for the local player refreshes the lock
 * state of the stand and its items. Clicking an item's SpriteButton either offers to buy an
 * inventory slot or fills and shows the EmojiBuySellModel panel. Init must run first, because
 * every other path reads the _services and _store it sets.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using EVLAVIK;

namespace Game
{
    /// <summary>
    /// Holder children are found by name ("Lock", "Count", "LabelCount", "LablePrice", "IconCoins",
    /// "Icon"). If one is renamed or missing in the prefab, the Find chains below throw a
    /// NullReferenceException.
    /// </summary>
    public class StoreView : MonoBehaviour, IStoreView
    {
        public Animator itemsAnimator;
        public Animator baseAnimator;
        public Transform lockBubble;
        [SerializeField]
        private Material _defaultMaterial;
        [SerializeField]
        private Material _glareMaterial;
        [SerializeField]
        private AudioSource _audio;
        [SerializeField]
        private Sounds _onEnterSound;
        [SerializeField]
        private Sounds _onStaySound;
        [SerializeField]
        private Sounds _onExitSound;
        /// <summary>
        /// Records whether the Enter triggers were the last ones fired, so Enter and Exit each act
        /// once per change and OpenHide knows which one to call.
        /// </summary>
        private bool _isOpen = false;
        private IStore _store;
        private IServices _services;
        private ISoundManager _soundManager;

        /// <summary>
        /// Holders are paired with store items by position. The array needs at least as many
        /// entries as ItemsConteiner, or PopulateInventory and CheckLockItem throw
        /// IndexOutOfRangeException.
        /// </summary>
        public Transform[] holderItems;

        /// <summary>
        /// The stand is locked only when AccessLikes is positive and the player holds fewer of
        /// currency 3. With AccessLikes 5, 3 held is locked and 5 held is open; AccessLikes 0 never
        /// locks.
        /// </summary>
        private bool IsLock()
        {
            // The profile is looked up by the IPlayer service's NetId on every call, so the result
            // follows the latest synced inventory.
            int count = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory.GetCurrencyCount(3);
            return (_store.GetData().AccessLikes > 0 && count < _store.GetData().AccessLikes);
        }

        #region IStoreView
        void IStoreView.Init(IServices services, IStore store)
        {
            // These are stored before anything else, because IsLock and PopulateInventory below
            // read them.
            _services = services;
            _store = store;
            // With this subscription, every inventory sync reruns the lock checks through
            // ChangeInventory.
            _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;

            // The sound manager is fetched only when an AudioSource is assigned, and Enter and
            // Exit use it only behind the same _audio check.
            if (_audio != null)
            {
                _soundManager = (ISoundManager)_services.GetService<ISoundManager>(); ;
            }

            // A store with an AccessLikes requirement but no bubble still works. It only logs, and
            // the null checks below skip the bubble.
            if(_store.GetData().AccessLikes>0 && lockBubble == null)
            {
                Debug.LogError("No Search lockBubble object");
            }


            if (IsLock())
            {
                
                if(lockBubble != null)
                {
                    lockBubble.gameObject.SetActive(true);
                    // The Count child shows the required amount, not how much the player holds.
                    lockBubble.Find("Count").GetComponent<TextMeshPro>().text = _store.GetData().AccessLikes.ToString();
                }
            }
            else
            {
                if (lockBubble != null) lockBubble.gameObject.SetActive(false);
            }

            PopulateInventory(_store.GetData());
        }
        #endregion
        /// <summary>
        /// Ignores syncs for other players, repeats Init's bubble logic, then refreshes every item
        /// holder through CheckLockItem.
        /// </summary>
        private void ChangeInventory(IPlayer player)
        {
            if(player.NetId!=_services.GetService<IClientManager>().LocalPlayerNetId)
                return;

           if (IsLock())
            {
                if(lockBubble != null)
                {
                    lockBubble.gameObject.SetActive(true);
                    lockBubble.Find("Count").GetComponent<TextMeshPro>().text = _store.GetData().AccessLikes.ToString();
                }
            }
            else
            {
                if (lockBubble != null) lockBubble.gameObject.SetActive(false);
            }

            CheckLockItem();
        }
        public void OpenHide()
        {
            // Toggles the stand. Enter may still do nothing here while the stand is locked.
            if (_isOpen)
            {
                Exit();
            
            }
            else{Enter();
            
            }
        }
        private void Enter()
        {
            // A locked stand never opens, so no animation or sound starts.
            if (IsLock())
            {
                return;
            }
            // Item states are refreshed before the open animation, so the holders show the current
            // lock and owned looks.
            CheckLockItem();
            if (!_isOpen)
            {
                _isOpen = true;
                if (itemsAnimator != null) itemsAnimator.SetTrigger("Enter");
                if (baseAnimator != null) baseAnimator.SetTrigger("Enter");
                if (_audio != null)
                {
                    // The stay sound starts on the stand's own AudioSource with the flag set to
                    // true. The enter sound plays at the stand's position, using that source's min
                    // and max distance.
                    if (_onStaySound != Sounds.none)
                        _soundManager.Play2DSound(_audio, _onStaySound, true);
                    if (_onEnterSound != Sounds.none)
                        _soundManager.Play2DSound(transform.position, _onEnterSound, new Vector2(_audio.minDistance, _audio.maxDistance), 0, 1);
                }
            }
        }
        private void Exit()
        {
            if (_isOpen)
            {
                _isOpen = false;
                if (itemsAnimator != null) itemsAnimator.SetTrigger("Exit");
                if (baseAnimator != null) baseAnimator.SetTrigger("Exit");
                // The exit sound goes through the same AudioSource that carries the stay sound.
                if (_audio != null && _onExitSound != Sounds.none)
                    _soundManager.Play2DSound(_audio, _onExitSound, false);
            }
        }

       public void OnTriggerEnter2D(Collider2D other)
        {
            // Only colliders tagged Player open the stand, and string.Equals compares the tag
            // case-sensitively.
            if (other.gameObject.tag.Equals("Player"))
            {
                Enter();
            }
        }
        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.tag.Equals("Player"))
            {
                Exit();
            }
        }
        private void PopulateInventory(StoreDetails data)
        {
            // i pairs the n-th store item with the n-th holder, in the order that CheckLockItem
            // also assumes.
            int i = 0;
            foreach (var item in data.ItemsConteiner)
            {
                CreateInventoryItem(item, holderItems[i]);
                i++;
            }
        }
        /// <summary>
        /// Walks the store items in PopulateInventory's order and updates each holder. It only
        /// unlocks holders whose AccessLikes the player now meets, and grays out owned items with
        /// CountDefault 0. The locked look itself comes only from CreateInventoryItem.
        /// </summary>
        private void CheckLockItem()
        {
           
            IInventory inventory =  _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
            int i = 0;
            foreach (var item in _store.GetData().ItemsConteiner)
            {
                // Only the first entry of each container is used, and its Result must be an
                // EmojiItem or the cast throws InvalidCastException.
                EmojiItem emoji = (EmojiItem)item.Items[0].Item.Result;
                if (emoji.CountDefault == 0)
                {
                    Transform holderItem = holderItems[i];
                    Transform _lockBubble = holderItem.transform.Find("Lock");

                    // The unlock look is a glare material, an enabled button, visible count, price
                    // and coin icon, no grayscale and a hidden bubble. For example, 4 held against
                    // AccessLikes 4 passes.
                    if (inventory.GetCurrencyCount(3) >= emoji.AccessLikes)
                    {
                        holderItem.GetComponent<SpriteRenderer>().material = _glareMaterial;
                        holderItem.GetComponent<SpriteButton>().enabled = true;
                        holderItem.transform.Find("LabelCount").gameObject.SetActive(true);
                        holderItem.transform.Find("LablePrice").gameObject.SetActive(true);
                        holderItem.transform.Find("IconCoins").gameObject.SetActive(true);
                        holderItem.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = false;
                        if (_lockBubble != null)
                            _lockBubble.gameObject.SetActive(false);
                    }
                    // Ownership is tested with this item's Id and count 0. Because this runs after
                    // the unlock step, an owned item ends up grayed and unclickable even if it was
                    // just unlocked.
                    EmojiResource emojiResource = new EmojiResource(item.Items[0].Item.Result.Id, 0);
                    if (inventory.ContainsResource(emojiResource))
                    {
                        holderItem.GetComponent<SpriteRenderer>().material = _defaultMaterial;
                        holderItem.GetComponent<SpriteButton>().enabled = false;
                        holderItem.transform.Find("LabelCount").gameObject.SetActive(false);
                        holderItem.transform.Find("LablePrice").gameObject.SetActive(false);
                        holderItem.transform.Find("IconCoins").gameObject.SetActive(false);
                        holderItem.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = true;

                    }
                }
                else
                {
                    Transform holderItem = holderItems[i];
                    Transform _lockBubble = holderItem.transform.Find("Lock");

                    if (inventory.GetCurrencyCount(3) >= emoji.AccessLikes)
                    {
                        holderItem.GetComponent<SpriteRenderer>().material = _glareMaterial;
                        holderItem.GetComponent<SpriteButton>().enabled = true;
                        holderItem.transform.Find("LabelCount").gameObject.SetActive(true);
                        holderItem.transform.Find("LablePrice").gameObject.SetActive(true);
                        holderItem.transform.Find("IconCoins").gameObject.SetActive(true);
                        holderItem.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = false;
                        if (_lockBubble != null)
                            _lockBubble.gameObject.SetActive(false);

                    }

                }



                i++;
            }
        }
        /// <summary>
        /// Sets up one holder during Init: its per-item lock look, sprites, labels, button data and
        /// click listener. It then grays the holder out if the whole stand is locked or the item is
        /// already owned.
        /// </summary>
        private void CreateInventoryItem(StoreItemConteiner item, Transform itemPrefab)
        {
            Transform _lockBubble = itemPrefab.transform.Find("Lock");
            IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
            // The per-item AccessLikes look is applied only to holders that have a Lock child;
            // others go straight to the shared setup below.
            if (_lockBubble != null)
            {

                EmojiItem emoji = (EmojiItem)item.Items[0].Item.Result;
                int accessCount = inventory.GetCurrencyCount(3);
                // Same rule as IsLock, applied to the item. With AccessLikes 10 and 7 held, the
                // bubble shows 10 and the button is disabled.
                if (emoji.AccessLikes > 0 && accessCount < emoji.AccessLikes)
                {
                    _lockBubble.Find("Count").GetComponent<TextMeshPro>().text = emoji.AccessLikes.ToString();
                    _lockBubble.gameObject.SetActive(true);
                    itemPrefab.GetComponent<SpriteRenderer>().material = _defaultMaterial;
                    itemPrefab.GetComponent<SpriteButton>().enabled = false;
                    itemPrefab.transform.Find("LabelCount").gameObject.SetActive(false);
                    itemPrefab.transform.Find("LablePrice").gameObject.SetActive(false);
                    itemPrefab.transform.Find("IconCoins").gameObject.SetActive(false);
                    itemPrefab.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = true;
                }
                else
                {
                    _lockBubble.Find("Count").GetComponent<TextMeshPro>().text = emoji.AccessLikes.ToString();
                    itemPrefab.GetComponent<SpriteRenderer>().material = _glareMaterial;
                    itemPrefab.GetComponent<SpriteButton>().enabled = true;
                    itemPrefab.transform.Find("LabelCount").gameObject.SetActive(true);
                    itemPrefab.transform.Find("LablePrice").gameObject.SetActive(true);
                    itemPrefab.transform.Find("IconCoins").gameObject.SetActive(true);
                    itemPrefab.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = false;
                    _lockBubble.gameObject.SetActive(false);
                }
            }

            // Sprites are loaded from Resources by the path strings on the item and on its first
            // price currency. A wrong path makes Resources.Load return null, leaving the renderer
            // blank.
            itemPrefab.transform.Find("IconCoins").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(item.Items[0].Item.Result.PurchasePrice[0].Currency.Image);
            itemPrefab.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(item.Items[0].Item.Result.Image);
            // A Value of 0 leaves the count label empty instead of showing 0.
            string countText = (item.Items[0].Item.Result.Value == 0) ? "" : item.Items[0].Item.Result.Value.ToString();
            itemPrefab.transform.Find("LabelCount").GetComponent<TextMeshPro>().text = countText;
            itemPrefab.transform.Find("LablePrice").GetComponent<TextMeshPro>().color = item.Items[0].Item.Result.PurchasePrice[0].Currency.TextColor;
            itemPrefab.transform.Find("LablePrice").GetComponent<TextMeshPro>().text = item.Items[0].Item.Result.PurchasePrice[0].Amount.ToString();
            // The item is kept on the button, so BuyOnClick can read it back from the clicked
            // GameObject.
            itemPrefab.GetComponent<SpriteButton>().Data = (UnityEngine.Object)item.Items[0].Item.Result;
            // Each call adds one listener, and this method runs only from PopulateInventory during
            // Init.
            itemPrefab.GetComponent<SpriteButton>().m_OnClick.AddListener(BuyOnClick);
            EmojiResource emojiResource = new EmojiResource(item.Items[0].Item.Result.Id, 0);
            // This check runs last so it overrides the unlock look above. A locked stand or an
            // owned item always ends up grayed out and disabled.
            if (IsLock() || inventory.ContainsResource(emojiResource))
            {
                itemPrefab.GetComponent<SpriteRenderer>().material = _defaultMaterial;
                itemPrefab.GetComponent<SpriteButton>().enabled = false;
                itemPrefab.transform.Find("LabelCount").gameObject.SetActive(false);
                itemPrefab.transform.Find("LablePrice").gameObject.SetActive(false);
                itemPrefab.transform.Find("IconCoins").gameObject.SetActive(false);
                itemPrefab.transform.Find("Icon").gameObject.GetComponent<_2dxFX_GrayScale>().enabled = true;

            }
        }



        /// <summary>
        /// Opens the buy/sell panel for the clicked item, or the slot purchase box when the player
        /// has no slot for the item and no free slot.
        /// </summary>
        private void BuyOnClick(GameObject item)
        {
            // Data was set in CreateInventoryItem and must be an EmojiItem, or the cast throws.
            var emojiItem = (EmojiItem)item.GetComponent<SpriteButton>().Data;
            IPlayerProfile profile = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId);

            SlotInventoryResource slot =  profile.Inventory.GetSlotOnEmojiId(emojiItem.Id);
            // The slot box appears only when no slot already holds this emoji and no free slot
            // exists; an existing slot lets the purchase panel open even with a full inventory.
            if (profile.Inventory.GetFreeSlot() == null && slot == null)
            {

                ModelManager.Instance.GetModel<InventoryModel>().ShowBoxBuySlot();
            }
            else
            {
                var emjoiBuyPanel = ModelManager.Instance.GetModel<EmojiBuySellModel>();
                ModelManager.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = true;

                // The panel model is reused when it exists and created otherwise, so every field
                // below is set on each click to replace values from the previous item.
                if (emjoiBuyPanel == null)
                {
                    emjoiBuyPanel = ModelManager.Instance.CreateModel<EmojiBuySellModel>();
                }

                emjoiBuyPanel.ShowHide = true;
                ViewManager.Instance.ShowView<EmojiBuySellModel>();


                // All four hide flags are reset to false here, and the branches below set only the
                // ones they need to true.
                emjoiBuyPanel.IsHideButtonBuy = false;
                emjoiBuyPanel.IsHideButtonSell = false;
                emjoiBuyPanel.IsHideButtonBuyPack = false;
                emjoiBuyPanel.IsHideButtonSellPack = false;

                emjoiBuyPanel.IconEmoji = emojiItem.Image;
                emjoiBuyPanel.EmojiName = emojiItem.Name;
                emjoiBuyPanel.IdEmoji = emojiItem.Id;
                emjoiBuyPanel.GameResourceType = emojiItem.GameResourceType;
                emjoiBuyPanel.IdStore = _store.GetData().Id;

                emjoiBuyPanel.IconCurencyYou = emojiItem.ChangeYouCoin.Currency.Image;
                emjoiBuyPanel.ValueAddCountYou = emojiItem.ChangeYouCoin.Amount.ToString();
                emjoiBuyPanel.IconCurrencyHim = emojiItem.ChangeHimCoin.Currency.Image;
                emjoiBuyPanel.ValueAddCountHim = emojiItem.ChangeHimCoin.Amount.ToString();

                // CountMax stays empty unless the item has a positive cap. For example, 2 in the
                // slot with CountMax 10 becomes rich text with a yellow 2, a white slash and a
                // green 10.
                emjoiBuyPanel.CountMax = "";
                if (emojiItem.CountMax > 0)
                {
                    int count = 0;
                    // With no slot holding this emoji, the count shown is 0.
                    if (slot != null)
                        count = slot.Emoji.Count;
                    ;
                    emjoiBuyPanel.CountMax = string.Format("<color=#FFFF00>{0}</color><color=#FFFFFF>/</color><color=#00CC00>{1}</color>", count, emojiItem.CountMax);
                }

                // With a pack size, the single buy uses PurchasePrice with CountDefault as its
                // amount. The pack buy uses PurchasePricePack with CountInPack, and each color
                // becomes a "#"-prefixed hex string.
                if (emojiItem.CountInPack > 0)
                {
                    emjoiBuyPanel.IsHideButtonBuy = true;
                    emjoiBuyPanel.CoinsIcon = emojiItem.PurchasePrice[0].Currency.TextTagName;
                    emjoiBuyPanel.ColorCoins = "#" + Barebones.Utils.BmHelper.ColorToHex(emojiItem.PurchasePrice[0].Currency.TextColor);
                    emjoiBuyPanel.CountBuy = (int)emojiItem.CountDefault;
                    emjoiBuyPanel.CountCoins = emojiItem.PurchasePrice[0].Amount;

                    emjoiBuyPanel.EmojiCount = "";
                    emjoiBuyPanel.IsHideButtonBuyPack = true;
                    emjoiBuyPanel.CoinsIconPack = emojiItem.PurchasePricePack[0].Currency.TextTagName;
                    emjoiBuyPanel.ColorCoinsPack = "#" + Barebones.Utils.BmHelper.ColorToHex(emojiItem.PurchasePricePack[0].Currency.TextColor);
                    emjoiBuyPanel.CountBuyPack = (int)emojiItem.CountInPack;
                    emjoiBuyPanel.CountCoinsPack = emojiItem.PurchasePricePack[0].Amount;
                }
                else
                {
                    // Without a pack, one unit is bought at PurchasePrice, and an item with Value
                    // 0 shows ∞ as its count.
                    emjoiBuyPanel.IsHideButtonBuy = true;
                    emjoiBuyPanel.CoinsIcon = emojiItem.PurchasePrice[0].Currency.TextTagName;
                    emjoiBuyPanel.ColorCoins = "#" + Barebones.Utils.BmHelper.ColorToHex(emojiItem.PurchasePrice[0].Currency.TextColor);
                    emjoiBuyPanel.CountBuy = 1;
                    emjoiBuyPanel.CountCoins = emojiItem.PurchasePrice[0].Amount;
                    emjoiBuyPanel.EmojiCount = "";
                    if (emojiItem.Value == 0)
                    {
                        emjoiBuyPanel.EmojiCount = "∞";
                    }
                }

                // The description is built from localized lines, each ending in a newline, in this
                // order: cooldown, self use, effect type, speed change.
                string descriptionText = "";

                //Cooldown
                if (emojiItem.Cooldown > 0)
                {
                    // The {[COUNT]} placeholder is replaced with the raw number, so a Cooldown of
                    // 30 puts 30 into the cooldown label.
                    string cooldown = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelCooldown", true, 0, true, false, null, null).Replace("{[COUNT]}", emojiItem.Cooldown.ToString());
                    descriptionText += cooldown + "\n";
                }

                //Use self
                if (emojiItem.UseOneSelf)
                {
                    string self = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSelf", true, 0, true, false, null, null);
                    descriptionText += self + "\n";
                }

                //Effect
                if (emojiItem.Effect != null)
                {
                    string effect = "";
                    // An effect type not listed here leaves effect empty, but the newline below is
                    // still added, which gives a blank line.
                    switch (emojiItem.Effect.TypeOfEffect)
                    {
                        case TypeOfEffect.Pfx:
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LablePostEffect", true, 0, true, false, null, null);
                            break;
                        case TypeOfEffect.Vfx:
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelVisualEffect", true, 0, true, false, null, null);
                            break;
                        case TypeOfEffect.Teleport:
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleport", true, 0, true, false, null, null);
                            break;
                        case TypeOfEffect.TeleportToPoint:
                            // TeleportToPoint puts the effect's ZoneName into the {[NAME]}
                            // placeholder.
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleportToPoint", true, 0, true, false, null, null).Replace("{[NAME]}", emojiItem.Effect.ZoneName.ToString());
                            break;
                        case TypeOfEffect.Push:
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelPush", true, 0, true, false, null, null);
                            break;
                        case TypeOfEffect.Plate:
                            effect = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelPlate", true, 0, true, false, null, null);
                            break;
                    }

                    descriptionText += effect + "\n";
                }

                //SpeedAdd
                if (emojiItem.Effect != null && emojiItem.Effect.SpeedAdd != 0)
                {
                    string speedAdd;
                    // The sign picks the label. SpeedAdd 2 gives LabelSpeedUp with 2, and SpeedAdd
                    // -2 gives LabelSpeedDown with -2, because ToString keeps the minus sign.
                    if (emojiItem.Effect.SpeedAdd > 0)
                    {
                        speedAdd = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedUp", true, 0, true, false, null, null).Replace("{[COUNT]}", emojiItem.Effect.SpeedAdd.ToString());
                    }
                    else
                    {
                        speedAdd = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedDown", true, 0, true, false, null, null).Replace("{[COUNT]}", emojiItem.Effect.SpeedAdd.ToString());
                    }
                    descriptionText += speedAdd + "\n";
                }

                emjoiBuyPanel.DescriptionEmoji = descriptionText;
            }

        }
    }
}
