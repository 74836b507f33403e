/*
 * Runs a dressing-room session in which the local player's character is parked inside this object
 * and the camera zooms onto it. Arrow buttons cycle head, body, legs and vehicle items. Entering
 * through Enter or LocalEnter builds a working copy of item lists in _dataInstance, with the worn
 * item at index 0. The SelectItem methods then apply an item, place speed and lock badges on the
 * character and refresh the total-price label from GetLableAllPriceSkin. Leaving either opens the
 * purchase box for unowned priced items (Enter only) or restores camera, physics and UI and sends
 * the chosen items with SendChangeAvatar. The static isEnter flag and the isMovePlayer guard keep
 * the enter and leave paths apart, and ChangeInventory reacts to inventory syncs while a session
 * is open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Barebones.Utils;
using DG.Tweening;
using Game;
using I2.Loc;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EVLAVIK;

/// <summary>
/// Start reads every badge pivot, arrow button, _Ok, buttonEnterExit and _lableEntryPrice directly,
/// so these must be assigned in the Inspector. Only _resetButton, _buynameButton and
/// _labelButtonName are null-checked before use.
/// </summary>
public class CharacterCustomizeUIController : MonoBehaviour
{
	/// <summary>
	/// The enter sound is handed to the Ok button in Start. The exit sound is played by the sound
	/// manager when a session closes. The equipment sound plays when the purchase box opens. All
	/// three default to Sounds.ok.
	/// </summary>
	public Sounds sfxButtonEnter = Sounds.ok;
	public Sounds sfxButtonExit = Sounds.ok;
	public Sounds sfxButtonEquipment = Sounds.ok;
	/// <summary>
	/// Orthographic size the world camera jumps to in LocalEnter. Enter ignores it and zooms to a
	/// fixed size of 5.
	/// </summary>
	public float cameraSizeUserCollecions = 6f;

    /// <summary>
    /// Carries icoBtnEnter outside a session. Inside, it shows icoBtnExit when nothing selected
    /// needs paying for, and icoBtnBuy when GetLableAllPriceSkin finds at least one unpaid price.
    /// </summary>
    public SpriteRenderer buttonEnterExit;
    /// <summary>
    /// Camera orthographic size saved on entering and tweened back to on leaving.
    /// </summary>
    float _prevSizeCamera;
	/// <summary>
	/// Switched on as a session opens and off again when it closes.
	/// </summary>
	public GameObject[] showEnterObjets;
	/// <summary>
	/// Only its x and y are used as the camera target on entering; the camera keeps its own z.
	/// </summary>
	public Transform cameraPosition;
	/// <summary>
	/// Return point for camera and character when Enter closes a session. LocalEnter uses
	/// exitPlayerPos instead.
	/// </summary>
	public Transform exitPlayerPosition;
	/// <summary>
	/// Only the z component is read back, as the camera depth when leaving.
	/// </summary>
	private Vector3 _prevCameraPosition;
	private Vector3 _prevPlayerPosition;
	/// <summary>
	/// Its local z minus one becomes the z of every speed and lock badge placed on the character.
	/// </summary>
	private Transform _playerSkinView;

	public Sprite icoBtnEnter;
	public Sprite icoBtnBuy;
	public Sprite icoBtnExit;

	/// <summary>
	/// Character world position captured by LocalEnter on entry. LocalEnter's leave path sends both
	/// character and camera back to this point.
	/// </summary>
	public Vector3 exitPlayerPos;

	/// <summary>
	/// Full item catalogue per slot. LocalEnter indexes these lists directly with each owned
	/// resource's ItemId, so that id must be a valid index into the matching list. The list counts
	/// also supply the totals in the hall counters.
	/// </summary>
	[SerializeField] private ItemsDatabasePartBody itemsDatabasePartBody;

	/// <summary>
	/// Store read once in Start from a StoreSceneStatic on this object. While it is null, no lock
	/// badge is shown and GetLableAllPriceSkin returns empty text with the exit icon.
	/// </summary>
	private StoreDetails _storeData;

    /// <summary>
    /// Data holds the authored item lists, slot locks and entry price used by Start and Enter.
    /// _dataInstance is the per-session copy the slot indexes point into; it is created on entering
    /// and destroyed when a session closes normally.
    /// </summary>
    [Header("Data Editor")] 
    public CharacterCustomizationDetails Data;
    [SerializeField] private CharacterCustomizationDetails _dataInstance;

    /// <summary>
    /// Taken from the character view on entering and set to null on leaving. The SelectItem methods
    /// restyle the character and animate only while it is set.
    /// </summary>
    [SerializeField] private CharacterCustomizeController _characterCustomizeController;

    /// <summary>
    /// The arrow buttons step one slot index each. _Ok gets its click sound from sfxButtonEnter in
    /// Start and has that sound muted for the length of a session.
    /// </summary>
    [SerializeField]
    [Header("Buttons")]
    private SpriteButton _Ok;
    [SerializeField]
    private SpriteButton _headLeft;
    [SerializeField]
    private SpriteButton _headRight;
    [SerializeField]
    private SpriteButton _bodyLeft;
    [SerializeField]
    private SpriteButton _bodyRight;
    [SerializeField]
    private SpriteButton _legsLeft;
    [SerializeField]
    private SpriteButton _legsRight;
    [SerializeField]
    private SpriteButton _vehicleLeft;
    [SerializeField]
    private SpriteButton _vehicleRight;
    [SerializeField]
    private SpriteButton _resetButton;
    [SerializeField]
    private SpriteButton _buynameButton;

    /// <summary>
    /// Home pivots for the lock and speed badges. Each badge is the pivot's first child; it is
    /// moved onto a character part while shown and returned here when hidden.
    /// </summary>
    [SerializeField]
    private Transform _lockIconHeadPivote;
    [SerializeField]
    private Transform _lockIconBodyPivote;
    [SerializeField]
    private Transform _lockIconLegsPivote;
    [SerializeField]
    private Transform _lockIconVehiclePivote;
    [SerializeField]
    private Transform _speedIconHeadPivote;
    [SerializeField]
    private Transform _speedIconBodyPivote;
    [SerializeField]
    private Transform _speedIconLegsPivote;
    [SerializeField]
    private Transform _speedIconVehiclePivote;

    /// <summary>
    /// Badge transforms fetched in Start. Because they travel between pivot and character, every
    /// return to a pivot is followed by a reset to an identity local transform.
    /// </summary>
    private Transform _lockIconHead;
    private Transform _lockIconBody;
    private Transform _lockIconLegs;
    private Transform _lockIconVehicle;
    private Transform _speedIconHead;
    private Transform _speedIconBody;
    private Transform _speedIconLegs;
    private Transform _speedIconVehicle;

    /// <summary>
    /// Character parts found on entering. Head, body and legs are the parents of renderers named
    /// head0001, body0001 and legs0001. The vehicle is the View/vechicle child of the customize
    /// controller.
    /// </summary>
    private Transform _playerHead;
	private Transform _playerBody;
	private Transform _playerLegs;
	private Transform _playerVehicle;

	/// <summary>
	/// Holds Data's entry price after Start and the summed cost of unowned selections during a
	/// session. It is cleared on leaving.
	/// </summary>
	[SerializeField]
	[Header("UI")]
	private TextMeshPro _lableEntryPrice;
	[SerializeField]
	private TextMeshPro _labelButtonName;

	/// <summary>
	/// Sprite put on both arrows of any slot that Data locks.
	/// </summary>
	[SerializeField]
	private Sprite _iconLock;


    /// <summary>
    /// Static, so it is shared by every instance of this class. It is true from entering until
    /// leaving, and ChangeInventory does nothing while it is false.
    /// </summary>
    public static bool isEnter;

    /// <summary>
    /// Positions of the shown items in the _dataInstance lists. Index 0 is the item worn on entry,
    /// and all four are set back to 0 after leaving.
    /// </summary>
    private int _currentHeadIndex;
    private int _currentBodyIndex;
    private int _currentLegsIndex;
    private int _currentVehicleIndex;

    private IServices _services;
    private ICurrencyManager _currencyManager;
    private ISoundManager _soundManager;
    /// <summary>
    /// Set on entry and set to null on leaving. The SelectItem methods drive its ChangeBodyType and
    /// ChangeBody parameters whenever the customize controller is set.
    /// </summary>
    private Animator _animatorPlayer;

    [SerializeField]
    private GameObject background;
    /// <summary>
    /// Local position before entering. Entering keeps x and y and sets z to -80; leaving restores
    /// the saved value.
    /// </summary>
    private Vector3 _defaultPosition;
    /// <summary>
    /// True while the entry tweens run. Both enter methods return immediately while it is set, so a
    /// second click cannot start another entry or a leave in mid-animation.
    /// </summary>
    private bool isMovePlayer;

    /// <summary>
    /// Services arrive through this static event only while the component is enabled. LocalEnter
    /// pulls them itself if they have not arrived.
    /// </summary>
    private void OnEnable() {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
    }

    private void OnDisable() {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    /// <summary>
    /// uniqueIds of the items worn at entry, or -1 when no vehicle is worn. LocalEnter skips owned
    /// resources whose ItemId equals the stored value for that slot.
    /// </summary>
    private int idHeadEnter = 0;
    private int idBodyEnter = 0;
    private int idLegsEnter = 0;
    private int idVehicleEnter = 0;
    private bool _isBuyName = false;

    /// <summary>
    /// Stores the services, hooks ChangeInventory to inventory syncs and caches the currency and
    /// sound managers. It then writes the change-name button label: the localized prefix followed
    /// by every price of the names store's first item, each in its currency colour with its sprite
    /// tag.
    /// </summary>
    private void OnInitAllServices(IServices services) {
        _services = services;

        _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;
        _currencyManager = _services.GetService<ICurrencyManager>();
        _soundManager = _services.GetService<ISoundManager>();
        
        int namesStoreID = _services.GetService<IStoreManager>().GetNamesStore();
        var item = _services.GetService<IStoreManager>().GetStore(namesStoreID).GetData().ItemsConteiner[0].Items[0];
        // Counts the prices written so far, so commas go between entries but not after the last.
        // With two prices, index is 1 after the first, which adds a comma. After the second it is
        // 2, equal to Length, so no comma is added.
        int index = 0;
        string text = LocalizationManager.GetTranslation("CustomizationStore/button_changename_lable");
        foreach (var VARIABLE in item.OverridePurchasePrice) {
            text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

            index++;

            if (index != item.OverridePurchasePrice.Length) {
                text += ",";
            }
        }

        if (_labelButtonName != null) {
            _labelButtonName.text = text;
        }
    }

    /// <summary>
    /// Fetches and hides the badge children, reads the store, fills the entry price, applies Data's
    /// slot locks and wires the buttons. Every later method relies on the badge transforms set
    /// here, so Start must run before any session opens.
    /// </summary>
    public void Start()
    {
	    buttonEnterExit.sprite = icoBtnEnter;

        // GetChild(0) requires each pivot to have at least one child; the badge is that first
        // child.
        _speedIconHead = _speedIconHeadPivote.GetChild(0);
        _speedIconBody = _speedIconBodyPivote.GetChild(0);
        _speedIconLegs = _speedIconLegsPivote.GetChild(0);
        _speedIconVehicle = _speedIconVehiclePivote.GetChild(0);

        _speedIconHead.gameObject.SetActive(false);
        _speedIconBody.gameObject.SetActive(false);
        _speedIconLegs.gameObject.SetActive(false);
        _speedIconVehicle.gameObject.SetActive(false);

        _lockIconHead = _lockIconHeadPivote.GetChild(0);
        _lockIconBody = _lockIconBodyPivote.GetChild(0);
        _lockIconLegs = _lockIconLegsPivote.GetChild(0);
        _lockIconVehicle = _lockIconVehiclePivote.GetChild(0);

        _lockIconHead.gameObject.SetActive(false);
        _lockIconBody.gameObject.SetActive(false);
        _lockIconLegs.gameObject.SetActive(false);
        _lockIconVehicle.gameObject.SetActive(false);

	    // The store is optional; everything price-related checks _storeData before use.
	    if (GetComponent<StoreSceneStatic>() != null)
	    {
		    _storeData = GetComponent<StoreSceneStatic>().GetData();
	    }

		_lableEntryPrice.text = GetLableEntryPrice();


        // A locked slot has both arrow components disabled and their sprites swapped for
        // _iconLock. The click listeners below are added whether or not a slot is locked.
        if (Data != null) {
            if(Data.lockSelectHead) {
                _headLeft.enabled = false;
                _headRight.enabled = false;
                _headLeft.spriteRenderer.sprite = _iconLock;
                _headRight.spriteRenderer.sprite = _iconLock;
            }
            if (Data.lockSelectBody) {
                _bodyLeft.enabled = false;
                _bodyRight.enabled = false;
                _bodyLeft.spriteRenderer.sprite = _iconLock;
                _bodyRight.spriteRenderer.sprite = _iconLock;
            }
            if (Data.lockSelectLegs) {
                _legsLeft.enabled = false;
                _legsRight.enabled = false;
                _legsLeft.spriteRenderer.sprite = _iconLock;
                _legsRight.spriteRenderer.sprite = _iconLock;
            }
            if (Data.lockSelectVehicle) {
                _vehicleLeft.enabled = false;
                _vehicleRight.enabled = false;
                _vehicleLeft.spriteRenderer.sprite = _iconLock;
                _vehicleRight.spriteRenderer.sprite = _iconLock;
            }
        }


        // Each arrow moves its slot one step with wrap-around through GetIndex, then reapplies
        // that slot.
        _headLeft.m_OnClick.AddListener(PreviousHead);
        _headRight.m_OnClick.AddListener(NextHead);
        _bodyLeft.m_OnClick.AddListener(PreviousBody);
        _bodyRight.m_OnClick.AddListener(NextBody);
        _legsLeft.m_OnClick.AddListener(PreviousLegs);
        _legsRight.m_OnClick.AddListener(NextLegs);
        _vehicleLeft.m_OnClick.AddListener(PreviousVehicle);
        _vehicleRight.m_OnClick.AddListener(NextVehicle);

        _headLeft.uiOverClick = true;
        _headRight.uiOverClick = true;
        _bodyLeft.uiOverClick = true;
        _bodyRight.uiOverClick = true;
        _legsLeft.uiOverClick = true;
        _legsRight.uiOverClick = true;
        _vehicleLeft.uiOverClick = true;
        _vehicleRight.uiOverClick = true;
        _Ok.uiOverClick = true;

        // Reset and buy-name are wired only when both are assigned; EnabledAllButtons uses the
        // same test.
        if (_resetButton != null && _buynameButton != null) {
            _buynameButton.m_OnClick.AddListener(BuyName); 
            _resetButton.m_OnClick.AddListener(ButtonReset);

            _buynameButton.uiOverClick = true;
            _resetButton.uiOverClick = true;
        }

        _Ok.sfx = sfxButtonEnter;
    }

    /// <summary>
    /// Switches input on or off by toggling each button's Collider2D, so every listed button needs
    /// one. Enter calls it with false when the purchase box opens, and OnHideViewEquipmentBox calls
    /// it with true when that box is disabled.
    /// </summary>
    public void EnabledAllButtons(bool value) {
        _Ok.GetComponent<Collider2D>().enabled = value;
        _headLeft.GetComponent<Collider2D>().enabled = value;
        _headRight.GetComponent<Collider2D>().enabled = value;
        _bodyLeft.GetComponent<Collider2D>().enabled = value;
        _bodyRight.GetComponent<Collider2D>().enabled = value;
        _legsLeft.GetComponent<Collider2D>().enabled = value;
        _legsRight.GetComponent<Collider2D>().enabled = value;
        _vehicleLeft.GetComponent<Collider2D>().enabled = value;
        _vehicleRight.GetComponent<Collider2D>().enabled = value;

        if (_resetButton != null && _buynameButton != null) {
            _resetButton.GetComponent<Collider2D>().enabled = value;
            _buynameButton.GetComponent<Collider2D>().enabled = value;
        }
    }

    /// <summary>
    /// In both enter paths index 0 holds the item worn on entry, so this restores the entry look.
    /// Each slot is reapplied in turn, which also resets its badges and recomputes the price label
    /// four times.
    /// </summary>
    public void ButtonReset(GameObject item) {
        _currentHeadIndex = 0;
        _currentBodyIndex = 0;
        _currentLegsIndex = 0;
        _currentVehicleIndex = 0;
        SelectItemHead(_currentHeadIndex);
        SelectItemBody(_currentBodyIndex);
        SelectItemLegs(_currentLegsIndex);
        SelectItemVehicle(_currentVehicleIndex);
    }

    /// <summary>
    /// Builds the same comma-separated price list as the button label. It replaces the {[COINS]}
    /// marker in the localized dialog body with that list. Confirming runs BuyNameProcess; the
    /// cancel path has no action.
    /// </summary>
    public void BuyName(GameObject item) {
        int namesStoreID = _services.GetService<IStoreManager>().GetNamesStore();
        var item2 = _services.GetService<IStoreManager>().GetStore(namesStoreID).GetData().ItemsConteiner[0].Items[0];

        int index = 0;

        string coinsText = "";
        foreach (var VARIABLE in item2.OverridePurchasePrice) {
            coinsText += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

            index++;

            if (index != item2.OverridePurchasePrice.Length) {
                coinsText += ",";
            }
        }

        string text = LocalizationManager.GetTranslation("CustomizationStore/box_change_name_content").Replace("{[COINS]}", coinsText);

        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), text, "",
            DialogBoxModel.Buttons.OkCancel,
            confirmAction: (() => {
                BuyNameProcess();
            }));
    }

    /// <summary>
    /// First checks that the profile can pay for the names-store item. If it can, the buy-name
    /// button group is hidden and the customization view opens in name-input mode with an empty
    /// name. Analytics is then reported and the server is asked to buy a ChangeName item. If it
    /// cannot, a dialog offers to open the shop for the currency that fell short.
    /// </summary>
    void BuyNameProcess() {
        var player = _services.GetService<IPlayer>();

        int namesStoreID = _services.GetService<IStoreManager>().GetNamesStore();
        var item = _services.GetService<IStoreManager>().GetStore(namesStoreID).GetData().ItemsConteiner[0].Items[0];

        var clientProfile = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId);
        var inventory = clientProfile.Inventory;

        byte typeStoreNoCoins;

        // Created on demand, so the view opened below always has a model.
        CustomizationModel customizationModel = ModelManager.Instance.GetModel<CustomizationModel>();
        if (customizationModel == null) {
            customizationModel = ModelManager.Instance.CreateModel<CustomizationModel>();
        }

        // On failure, typeStoreNoCoins holds the currency that was short as a byte. The dialog
        // callback casts it back to CurrencyTypes.
        if (inventory.СheckForCoins(item.OverridePurchasePrice, out typeStoreNoCoins)) {

            _isBuyName = true;
            _buynameButton.transform.parent.gameObject.SetActive(false);

            customizationModel.ShowHide = true;
            customizationModel.ShowInput = true;
            customizationModel.Name = "";


            ViewManager.Instance.ShowView<CustomizationModel>();

            _services.GetService<IGameAnalytics>().ReportChangeName(item.OverridePurchasePrice);

            // Only the player's net id, the names store id and StoreItemTypes.ChangeName carry
            // data here. The remaining arguments are -1, None, empty, false, null or 0.
            _services.GetService<IClientTransmitter>().BuyItem(player.NetId, namesStoreID, -1, GameResourceTypes.None, -1, -1, "", false, null, 0, StoreItemTypes.ChangeName);

        }
        else {
            
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"),
                        "", DialogBoxModel.Buttons.OkCancel,
                        confirmAction: (() => {
                            HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
                            // Coins, crystals and diamonds each open their own shop page. Likes
                            // open the shares offer when ISharesManager returns an id other than
                            // -1; otherwise a second dialog appears whose confirm does nothing.
                            // Any other currency value matches no case, and nothing opens.
                            CurrencyTypes currencyType = (CurrencyTypes)typeStoreNoCoins;
                            switch (currencyType) {
                                case CurrencyTypes.Coins:
                                    hallModel.ShopGold();
                                    break;
                                case CurrencyTypes.Crystals:
                                    hallModel.ShopCrystal();
                                    break;
                                case CurrencyTypes.Diamond:
                                    hallModel.ShopRubin();
                                    break;
                                case CurrencyTypes.Like:

                                    int itemLikeID = _services.GetService<ISharesManager>().GetItemLikes();
                                    if (itemLikeID != -1) {
                                        hallModel.InitShares(itemLikeID);
                                    }
                                    else {
                                        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"),
                                        "", DialogBoxModel.Buttons.OkCancel,
                                        confirmAction: (() => {
                                            
                                        }));
                                    }

                                   
                                    break;


                            }

                        }));
           
        }
    }

    /// <summary>
    /// Runs on every inventory sync but acts only for the local player, only while a session is
    /// open and only once a session copy exists. While the purchase box is showing, each slot whose
    /// selected item is now in the inventory loses its lock badge and its IsHideItem flag. The
    /// price label is recomputed either way.
    /// </summary>
    void ChangeInventory(IPlayer player) {
        if (_dataInstance == null) return;
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId) return;
        if (isEnter)
        {
            var clientProfile = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId);
            var inventory = clientProfile.Inventory;

            // Fetched once, so the combined flag test after the showing-check sees the flags
            // cleared here together with those Enter set.
            var buyEquipmentBoxModel = ModelManager.Instance.GetModel<BuyEquipmentBoxModel>();
            if (ViewManager.Instance.GetView<BuyEquipmentBoxModel>().IsShowing()) {

                var newEquipmentResourceHead = new EquipmentResource(EquipmentTypes.Head, _dataInstance.itemsHead[_currentHeadIndex].Id);

                if (inventory.ContainsResource(newEquipmentResourceHead)) {

                    _lockIconHead.SetParent(_lockIconHeadPivote, true);
                    _lockIconHead.gameObject.SetActive(false);
                    ResetTransform(_lockIconHead);

                    if (buyEquipmentBoxModel != null) {
                        buyEquipmentBoxModel.IsHideItemHead = false;
                    }
                }

                var newEquipmentResourceBody = new EquipmentResource(EquipmentTypes.Body, _dataInstance.itemsBody[_currentBodyIndex].Id);

                if (inventory.ContainsResource(newEquipmentResourceBody)) {

                    _lockIconBody.SetParent(_lockIconBodyPivote, true);
                    _lockIconBody.gameObject.SetActive(false);
                    ResetTransform(_lockIconBody);

                    if (buyEquipmentBoxModel != null) {
                        buyEquipmentBoxModel.IsHideItemBody = false;
                    }
                }

                var newEquipmentResourceLegs = new EquipmentResource(EquipmentTypes.Legs, _dataInstance.itemsLegs[_currentLegsIndex].Id);

                if (inventory.ContainsResource(newEquipmentResourceLegs)) {

                    _lockIconLegs.SetParent(_lockIconLegsPivote, true);
                    _lockIconLegs.gameObject.SetActive(false);
                    ResetTransform(_lockIconLegs);

                    if (buyEquipmentBoxModel != null) {
                        buyEquipmentBoxModel.IsHideItemLegs = false;
                    }
                }

                // Vehicles are handled as EquipmentTypes.Hover, the same type used for them
                // throughout this class.
                var newEquipmentResourceVehicle = new EquipmentResource(EquipmentTypes.Hover, _dataInstance.itemsVehicle[_currentVehicleIndex].Id);

                if (inventory.ContainsResource(newEquipmentResourceVehicle)) {

                    _lockIconVehicle.SetParent(_lockIconVehiclePivote, true);
                    _lockIconVehicle.gameObject.SetActive(false);
                    ResetTransform(_lockIconVehicle);

                    if(buyEquipmentBoxModel != null) {
                        buyEquipmentBoxModel.IsHideItemVehicle = false;
                    }
                }
            }

            // Enter sets a flag to true for each slot it lists for purchase. Once a sync has
            // cleared all four, nothing remains to buy and the box is hidden.
            if (!buyEquipmentBoxModel.IsHideItemHead && !buyEquipmentBoxModel.IsHideItemBody 
                                            && !buyEquipmentBoxModel.IsHideItemLegs && !buyEquipmentBoxModel.IsHideItemVehicle) {
                ViewManager.Instance.GetView<BuyEquipmentBoxModel>().Hide();
            }

            // Owning an item removes its prices from the total, so the label and the buy/exit icon
            // update after each purchase.
            _lableEntryPrice.text = GetLableAllPriceSkin();
        }
        
    }

    /// <summary>
    /// Mirrors the subscription made in OnInitAllServices. It is skipped when services never
    /// arrived.
    /// </summary>
    void OnDestroy() {
        if(_services != null && _services.GetService<IClientReceiver>() != null) {
            _services.GetService<IClientReceiver>().OnSyncInventory -= ChangeInventory;
        }
    }

    /// <summary>
    /// Looks up the profile for the IPlayer service's net id and asks whether it holds an equipment
    /// resource with this type and id.
    /// </summary>
    bool IsContainItemInventory(EquipmentTypes types, int id) {
        var clientProfile = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId);
        var inventory = clientProfile.Inventory;

        var newEquipmentResourceHead = new EquipmentResource(types, id);

        return inventory.ContainsResource(newEquipmentResourceHead);
    }

    /// <summary>
    /// Totals, per currency, the prices of selected items that the store sells and the player does
    /// not own, and picks the buy or exit icon. Example: the head costs 100 coins, the body 50
    /// coins and 2 crystals, the legs are owned and the vehicle is not sold. The table then ends as
    /// coins 150 and crystals 2, giving two coloured lines and the buy icon. With nothing to pay,
    /// the text is empty and the exit icon shows.
    /// </summary>
    public string GetLableAllPriceSkin() {
        
        if (_storeData == null) {
            buttonEnterExit.sprite = icoBtnExit;
            return "";
        }
	    var clientProfile = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId);
	    var inventory = clientProfile.Inventory;
	    var store = _storeData;

        // A null result, tested below, means that slot adds nothing to the total.
        var item1 = store.GetItemOnConteiner(_dataInstance.itemsHead[_currentHeadIndex].Id);
	    var item2 = store.GetItemOnConteiner(_dataInstance.itemsBody[_currentBodyIndex].Id);
	    var item3 = store.GetItemOnConteiner(_dataInstance.itemsLegs[_currentLegsIndex].Id);
	    var item4 = store.GetItemOnConteiner(_dataInstance.itemsVehicle[_currentVehicleIndex].Id);

	    EquipmentResource newEquipmentResource = null;

	    // Keys are currency types and values are boxed ints, so each update casts back to int
	    // before adding. A Hashtable has no defined enumeration order, so the currency lines can
	    // come out in any order.
	    Hashtable currencys = new Hashtable();

	    if (item1 != null) {
		    // Ownership is tested with the store item's result id, not with the session list
		    // entry's id.
		    newEquipmentResource = new EquipmentResource(EquipmentTypes.Head, item1.Item.Result.Id);

		    if (!inventory.ContainsResource(newEquipmentResource)) {

			    foreach (var VARIABLE in item1.OverridePurchasePrice) {

				    if (currencys.ContainsKey(VARIABLE.Currency.CurrencyType)) {
					    int amount = (int) currencys[VARIABLE.Currency.CurrencyType];

					    currencys[VARIABLE.Currency.CurrencyType] = amount + VARIABLE.Amount;
				    }
				    else {
					    currencys.Add(VARIABLE.Currency.CurrencyType, VARIABLE.Amount);
				    }
			    }
		    }
	    }

	    if (item2 != null) {
		    newEquipmentResource = new EquipmentResource(EquipmentTypes.Body, item2.Item.Result.Id);

		    if (!inventory.ContainsResource(newEquipmentResource)) {

			    foreach (var VARIABLE in item2.OverridePurchasePrice) {

				    if (currencys.ContainsKey(VARIABLE.Currency.CurrencyType)) {
					    int amount = (int) currencys[VARIABLE.Currency.CurrencyType];

					    currencys[VARIABLE.Currency.CurrencyType] = amount + VARIABLE.Amount;
				    }
				    else {
					    currencys.Add(VARIABLE.Currency.CurrencyType, VARIABLE.Amount);
				    }
			    }
		    }
	    }

	    if (item3 != null) {
		    newEquipmentResource = new EquipmentResource(EquipmentTypes.Legs, item3.Item.Result.Id);

		    if (!inventory.ContainsResource(newEquipmentResource)) {

			    foreach (var VARIABLE in item3.OverridePurchasePrice) {

				    if (currencys.ContainsKey(VARIABLE.Currency.CurrencyType)) {
					    int amount = (int) currencys[VARIABLE.Currency.CurrencyType];

					    currencys[VARIABLE.Currency.CurrencyType] = amount + VARIABLE.Amount;
				    }
				    else {
					    currencys.Add(VARIABLE.Currency.CurrencyType, VARIABLE.Amount);
				    }
			    }
		    }
	    }

	    if (item4 != null) {
		    newEquipmentResource = new EquipmentResource(EquipmentTypes.Hover, item4.Item.Result.Id);

		    if (!inventory.ContainsResource(newEquipmentResource)) {

			    foreach (var VARIABLE in item4.OverridePurchasePrice) {

				    if (currencys.ContainsKey(VARIABLE.Currency.CurrencyType)) {
					    int amount = (int) currencys[VARIABLE.Currency.CurrencyType];

					    currencys[VARIABLE.Currency.CurrencyType] = amount + VARIABLE.Amount;
				    }
				    else {
					    currencys.Add(VARIABLE.Currency.CurrencyType, VARIABLE.Amount);
				    }
			    }
		    }
	    }

        // One line per currency, each ending in a newline. Colour and sprite tag come from the
        // currency manager's entry for that type.
        string text = "";
        foreach (DictionaryEntry currency in currencys) {
            var valueCurrency = _currencyManager.GetCurrency((CurrencyTypes)currency.Key);
            text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>\n", BmHelper.ColorToHex(valueCurrency.TextColor), currency.Value, valueCurrency.TextTagName);
        }

        if (string.IsNullOrEmpty(text)) {
            buttonEnterExit.sprite = icoBtnExit;
        }
        else {
            buttonEnterExit.sprite = icoBtnBuy;
        }

        return text;
    }

    /// <summary>
    /// Lists Data's entry prices one per line, always with the ico_coin sprite whatever the
    /// currency. Returns empty when Data is null or has no prices.
    /// </summary>
    public string GetLableEntryPrice() {
        if (Data == null) {
            return "";
        }

        string text = "";
        foreach (var price in Data.EntryPrice) {
            string spriteName = "ico_coin";
            text += string.Format("{0} <sprite=\"{1}\" index=0>\n", price.Amount, spriteName);
        }

        return text;
    }

    /// <summary>
    /// Applies the head at index and plays the body-change animation. It shows a speed badge on the
    /// head when the item changes speed. It shows a lock badge with prices when the store sells the
    /// item, the player lacks it and it has a price. Finally it refreshes the total. The index must
    /// be valid for itemsHead, which the arrows ensure through GetIndex. The body, legs and vehicle
    /// methods follow the same steps.
    /// </summary>
    void SelectItemHead(int index)
    {
        if (_characterCustomizeController != null)
        {
            _characterCustomizeController.SetHead(_dataInstance.itemsHead[index]);
            // The type parameter is written before the trigger, so both are set when the animator
            // handles ChangeBody.
            _animatorPlayer.SetInteger("ChangeBodyType", (int)_dataInstance.itemsHead[index].EquipmentType);
            _animatorPlayer.SetTrigger("ChangeBody");
		}

        var store = _storeData;

        StoreItem item1 = null; 

        if (store != null) {
            item1 = store.GetItemOnConteiner(_dataInstance.itemsHead[index].Id);
        }

        //SPEED
        float speedMultiplier = _dataInstance.itemsHead[index].SpeedMultiplier;
        string speedIcon = "";
        if(speedMultiplier != 0) {
            if(speedMultiplier > 0) {
                speedIcon = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
            }
            else {
                speedIcon = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
            }
            // SetParent with true keeps the world position; only z is then replaced, by the skin
            // view's local z minus one. For a skin view at z 0, the badge ends at local z -1.
            _speedIconHead.SetParent(_playerHead, true);
            _speedIconHead.localPosition = new Vector3(_speedIconHead.localPosition.x, _speedIconHead.localPosition.y, _playerSkinView.localPosition.z - 1);

            _speedIconHead.gameObject.SetActive(true);

            TextMeshPro speedText = _speedIconHead.GetChild(0).GetComponent<TextMeshPro>();
            speedText.text = speedIcon;
            // Rebuilding at once lets the badge layout fit the new text in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_speedIconHead.GetChild(0) as RectTransform);
        }
        else {
            _speedIconHead.SetParent(_speedIconHeadPivote, true);

            _speedIconHead.gameObject.SetActive(false);
            ResetTransform(_speedIconHead);
        }


        // A lock badge needs all three of these: the store sells the item, the profile lacks it,
        // and its price list is non-empty. Every other case returns the badge to its pivot with an
        // identity local transform.
        if (item1 != null) {
            if (!IsContainItemInventory(EquipmentTypes.Head, _dataInstance.itemsHead[index].Id) && item1.OverridePurchasePrice.Length > 0) {
                // The head lock hangs from the first child of the head part, whereas the speed
                // badge hangs from the part itself.
                _lockIconHead.SetParent(_playerHead.GetChild(0), true);
                _lockIconHead.localPosition = new Vector3(_lockIconHead.localPosition.x, _lockIconHead.localPosition.y, _playerSkinView.localPosition.z - 1);

                string text = "";
                foreach (var VARIABLE in item1.OverridePurchasePrice) {
                    text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>\n", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);
                }

                _lockIconHead.gameObject.SetActive(true);
                TextMeshPro text2 = _lockIconHead.GetChild(0).GetComponent<TextMeshPro>();
                text2.text = text;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_lockIconHead.GetChild(0) as RectTransform);

            }
            else {
                _lockIconHead.SetParent(_lockIconHeadPivote, true);
                _lockIconHead.gameObject.SetActive(false);
                ResetTransform(_lockIconHead);
            }
        }
        else {
            _lockIconHead.SetParent(_lockIconHeadPivote, true);
            _lockIconHead.gameObject.SetActive(false);
            ResetTransform(_lockIconHead);
        }

        // Recomputed after every single-slot change, so the total always covers all four current
        // selections.
        _lableEntryPrice.text = GetLableAllPriceSkin();
    }

    void SelectItemBody(int index)
    {
        if (_characterCustomizeController != null)
        {
            _characterCustomizeController.SetBody(_dataInstance.itemsBody[index]);
            _animatorPlayer.SetInteger("ChangeBodyType", (int)_dataInstance.itemsBody[index].EquipmentType);
            _animatorPlayer.SetTrigger("ChangeBody");
		}

        var store = _storeData;

        StoreItem item1 = null;

        if (store != null) {
            item1 = store.GetItemOnConteiner(_dataInstance.itemsBody[index].Id);
        }

        //SPEED
        float speedMultiplier = _dataInstance.itemsBody[index].SpeedMultiplier;
        string speedIcon = "";
        if (speedMultiplier != 0) {
            if (speedMultiplier > 0) {
                speedIcon = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
            }
            else {
                speedIcon = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
            }
            _speedIconBody.SetParent(_playerBody, true);
            _speedIconBody.localPosition = new Vector3(_speedIconBody.localPosition.x, _speedIconBody.localPosition.y, _playerSkinView.localPosition.z - 1);

            _speedIconBody.gameObject.SetActive(true);

            TextMeshPro speedText = _speedIconBody.GetChild(0).GetComponent<TextMeshPro>();
            speedText.text = speedIcon;
            LayoutRebuilder.ForceRebuildLayoutImmediate(_speedIconBody.GetChild(0) as RectTransform);
        }
        else {
            _speedIconBody.SetParent(_speedIconBodyPivote, true);

            _speedIconBody.gameObject.SetActive(false);
            ResetTransform(_speedIconBody);
        }

        if (item1 != null) {
            // Same rule as for the head: store item present, not owned and at least one price.
            if (!IsContainItemInventory(EquipmentTypes.Body, _dataInstance.itemsBody[index].Id) && item1.OverridePurchasePrice.Length > 0) {
                _lockIconBody.SetParent(_playerBody.GetChild(0), true);
                _lockIconBody.localPosition = new Vector3(_lockIconBody.localPosition.x, _lockIconBody.localPosition.y, _playerSkinView.localPosition.z - 1);

                string text = "";
                foreach (var VARIABLE in item1.OverridePurchasePrice) {
                    text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>\n", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);
                }

                TextMeshPro text2 = _lockIconBody.GetChild(0).GetComponent<TextMeshPro>();
                text2.text = text;
                _lockIconBody.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_lockIconBody.GetChild(0) as RectTransform);
            }
            else {
                _lockIconBody.SetParent(_lockIconBodyPivote, true);

                _lockIconBody.gameObject.SetActive(false);
                ResetTransform(_lockIconBody);
            }
        }
        else {
            _lockIconBody.SetParent(_lockIconBodyPivote, true);

            _lockIconBody.gameObject.SetActive(false);
            ResetTransform(_lockIconBody);
        }

        _lableEntryPrice.text = GetLableAllPriceSkin();
    }

    void SelectItemLegs(int index)
    {
        if (_characterCustomizeController != null)
        {
            _characterCustomizeController.SetLegs(_dataInstance.itemsLegs[index]);
            _animatorPlayer.SetInteger("ChangeBodyType", (int)_dataInstance.itemsLegs[index].EquipmentType);
            _animatorPlayer.SetTrigger("ChangeBody");
		}

        var store = _storeData;

        StoreItem item1 = null;

        if (store != null) {
            item1 = store.GetItemOnConteiner(_dataInstance.itemsLegs[index].Id);
        }

        //SPEED
        float speedMultiplier = _dataInstance.itemsLegs[index].SpeedMultiplier;
        string speedIcon = "";
        if (speedMultiplier != 0) {
            if (speedMultiplier > 0) {
                speedIcon = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
            }
            else {
                speedIcon = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
            }
            _speedIconLegs.SetParent(_playerLegs, true);
            _speedIconLegs.localPosition = new Vector3(_speedIconLegs.localPosition.x, _speedIconLegs.localPosition.y, _playerSkinView.localPosition.z - 1);

            _speedIconLegs.gameObject.SetActive(true);

            TextMeshPro speedText = _speedIconLegs.GetChild(0).GetComponent<TextMeshPro>();
            speedText.text = speedIcon;
            LayoutRebuilder.ForceRebuildLayoutImmediate(_speedIconLegs.GetChild(0) as RectTransform);
        }
        else {
            _speedIconLegs.SetParent(_speedIconLegsPivote, true);

            _speedIconLegs.gameObject.SetActive(false);
            ResetTransform(_speedIconLegs);
        }

        if (item1 != null) {
            // Legs use the same placement as head and body: the lock goes under the part's first
            // child.
            if (!IsContainItemInventory(EquipmentTypes.Legs, _dataInstance.itemsLegs[index].Id) && item1.OverridePurchasePrice.Length > 0) {
                _lockIconLegs.SetParent(_playerLegs.GetChild(0), true);
                _lockIconLegs.localPosition = new Vector3(_lockIconLegs.localPosition.x, _lockIconLegs.localPosition.y, _playerSkinView.localPosition.z - 1);

                string text = "";
                foreach (var VARIABLE in item1.OverridePurchasePrice) {
                    text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>\n", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);
                }

                TextMeshPro text2 = _lockIconLegs.GetChild(0).GetComponent<TextMeshPro>();
                text2.text = text;
                _lockIconLegs.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_lockIconLegs.GetChild(0) as RectTransform);
            }
            else {
                _lockIconLegs.SetParent(_lockIconLegsPivote, true);

                _lockIconLegs.gameObject.SetActive(false);
                ResetTransform(_lockIconLegs);
            }
        }
        else {
            _lockIconLegs.SetParent(_lockIconLegsPivote, true);

            _lockIconLegs.gameObject.SetActive(false);
            ResetTransform(_lockIconLegs);
        }

        _lableEntryPrice.text = GetLableAllPriceSkin();
    }

    void SelectItemVehicle(int index)
    {
        if (_characterCustomizeController != null)
        {
            // The false second argument matches both entry tween callbacks.
            _characterCustomizeController.SetVehicle(_dataInstance.itemsVehicle[index], false);
            _animatorPlayer.SetInteger("ChangeBodyType", (int)_dataInstance.itemsVehicle[index].EquipmentType);
            _animatorPlayer.SetTrigger("ChangeBody");
		}

        var store = _storeData;

        StoreItem item1 = null;

        if (store != null) {
            item1 = store.GetItemOnConteiner(_dataInstance.itemsVehicle[index].Id);
        }

        //SPEED
        float speedMultiplier = _dataInstance.itemsVehicle[index].SpeedMultiplier;
        string speedIcon = "";
        if (speedMultiplier != 0) {
            if (speedMultiplier > 0) {
                speedIcon = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
            }
            else {
                speedIcon = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
            }
            _speedIconVehicle.SetParent(_playerVehicle, true);
            _speedIconVehicle.localPosition = new Vector3(_speedIconVehicle.localPosition.x, _speedIconVehicle.localPosition.y, _playerSkinView.localPosition.z - 1);

            _speedIconVehicle.gameObject.SetActive(true);

            TextMeshPro speedText = _speedIconVehicle.GetChild(0).GetComponent<TextMeshPro>();
            speedText.text = speedIcon;
            LayoutRebuilder.ForceRebuildLayoutImmediate(_speedIconVehicle.GetChild(0) as RectTransform);
        }
        else {
            _speedIconVehicle.SetParent(_speedIconVehiclePivote, true);

            _speedIconVehicle.gameObject.SetActive(false);
            ResetTransform(_speedIconVehicle);
        }

        if (item1 != null) {
            if (!IsContainItemInventory(EquipmentTypes.Hover, _dataInstance.itemsVehicle[index].Id) && item1.OverridePurchasePrice.Length > 0) {
                
                // Unlike the other slots, the vehicle lock is parented to the vehicle transform
                // itself, not to its first child.
                _lockIconVehicle.SetParent(_playerVehicle, true);
                _lockIconVehicle.localPosition = new Vector3(_lockIconVehicle.localPosition.x, _lockIconVehicle.localPosition.y, _playerSkinView.localPosition.z - 1);

                string text = "";
                foreach (var VARIABLE in item1.OverridePurchasePrice) {
                    text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>\n", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);
                }

                _lockIconVehicle.gameObject.SetActive(true);

                TextMeshPro text2 = _lockIconVehicle.GetChild(0).GetComponent<TextMeshPro>();
                text2.text = text;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_lockIconVehicle.GetChild(0) as RectTransform);
            }
            else {
                _lockIconVehicle.SetParent(_lockIconVehiclePivote, true);

                _lockIconVehicle.gameObject.SetActive(false);
                ResetTransform(_lockIconVehicle);
            }
        }
        else {
            _lockIconVehicle.SetParent(_lockIconVehiclePivote, true);

            _lockIconVehicle.gameObject.SetActive(false);
            ResetTransform(_lockIconVehicle);
        }

        _lableEntryPrice.text = GetLableAllPriceSkin();
    }

    /// <summary>
    /// The only public arrow handler. Like the others, it does nothing before a session copy exists
    /// and otherwise steps with wrap-around and applies the result.
    /// </summary>
    public void PreviousHead(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentHeadIndex = GetIndex(_currentHeadIndex - 1, _dataInstance.itemsHead.Count);

        SelectItemHead(_currentHeadIndex);
    }

    void NextHead(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentHeadIndex = GetIndex(_currentHeadIndex + 1, _dataInstance.itemsHead.Count);

        SelectItemHead(_currentHeadIndex);
    }

    void PreviousBody(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentBodyIndex = GetIndex(_currentBodyIndex - 1, _dataInstance.itemsBody.Count);

        SelectItemBody(_currentBodyIndex);
    }

    void NextBody(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentBodyIndex = GetIndex(_currentBodyIndex + 1, _dataInstance.itemsBody.Count);

        SelectItemBody(_currentBodyIndex);
    }

    void PreviousLegs(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentLegsIndex = GetIndex(_currentLegsIndex - 1, _dataInstance.itemsLegs.Count);

        SelectItemLegs(_currentLegsIndex);
    }

    void NextLegs(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentLegsIndex = GetIndex(_currentLegsIndex + 1, _dataInstance.itemsLegs.Count);

        SelectItemLegs(_currentLegsIndex);
    }

    void PreviousVehicle(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentVehicleIndex = GetIndex(_currentVehicleIndex - 1, _dataInstance.itemsVehicle.Count);

        SelectItemVehicle(_currentVehicleIndex);
    }

    void NextVehicle(GameObject item)
    {
        if (_dataInstance == null)
            return;

        _currentVehicleIndex = GetIndex(_currentVehicleIndex + 1, _dataInstance.itemsVehicle.Count);

        SelectItemVehicle(_currentVehicleIndex);
    }

    /// <summary>
    /// Any negative value maps to the last index, and any value at or past count maps to 0. With
    /// count 4, -1 gives 3, 4 gives 0, and 2 stays 2.
    /// </summary>
    int GetIndex(int index, int count)
    {
        if (index < 0)
        {
            index = count - 1;
        }
        else if (index >= count)
        {
            index = 0;
        }

        return index;
    }

    /// <summary>
    /// Toggles a session built from the player's own inventory instead of a store. Entering moves
    /// camera and character with zero-length tweens and lists the worn items first, then every
    /// owned equipment resource. It also writes owned/total counters to HallModel. Leaving restores
    /// everything, sends the chosen items with store id -1, and deactivates this object when the
    /// camera tween completes.
    /// </summary>
    public void LocalEnter() {
        Debug.Log("LocalEnter");
        // When services arrived before this object subscribed, they are pulled from the network
        // manager and initialised here. That also hooks ChangeInventory.
        if(_services == null) {
            _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();
            OnInitAllServices(_services);
        }

        var _player = _services.GetService<IPlayer>();
        var chView = _player.CharacterView;
        var corView = (chView as CharacterView);
        var chtr = corView.transform;
		

        if(isMovePlayer) {
            return;
        }

        if (!isEnter)
        {

            // No session starts while the player cannot move.
            if (!_player.EnableMoving) return;

            IndicatorViewer.ShowHide(false);
            _Ok.enableSfx = false;
            // Activated here. The leave path deactivates it again from the camera tween's
            // completion callback.
            gameObject.SetActive(true);
            _prevSizeCamera = UIGameplayController.Canvas.worldCamera.orthographicSize;

            

            int namesStoreID = _services.GetService<IStoreManager>().GetNamesStore();
            var item = _services.GetService<IStoreManager>().GetStore(namesStoreID).GetData().ItemsConteiner[0].Items[0];
            int index = 0;
            string text = LocalizationManager.GetTranslation("CustomizationStore/button_changename_lable");
            foreach (var VARIABLE in item.OverridePurchasePrice) {
                text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                index++;

                if (index != item.OverridePurchasePrice.Length) {
                    text += ",";
                }
            }

            if (_labelButtonName != null) {
                _labelButtonName.text = text;
            }

            // Captured before the character is reparented, so it is the world spot the player will
            // be returned to.
            exitPlayerPos = _player.CharacterTransform.position;
            _characterCustomizeController = chView.GetCustomizeController();
			_playerSkinView = corView.PlayerSkinView;
			_animatorPlayer = _player.CharacterView.GetCustomizeController().AnimatorPlayer;

			ModelManager.Instance.GetModel<HallModel>().Interactable = true;

            ModelManager.Instance.GetModel<HallModel>().ShowUserEquipment = true;

            // This path starts inventory edit mode; Enter switches item interaction on instead.
            ModelManager.Instance.GetModel<InventoryModel>().StartEditMode();

            if (ModelManager.Instance.GetModel<HallModel>().ShowActionMission) {
                ModelManager.Instance.GetModel<HallModel>().ShowActionMission = false;
            }

            buttonEnterExit.sprite = icoBtnExit;

            // Saved so the leave path can undo the z change below exactly.
            _defaultPosition = transform.localPosition;

            transform.localPosition = new Vector3(_defaultPosition.x, _defaultPosition.y, -80);
            background.SetActive(true);
            ModelManager.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = true;

            foreach (var item2 in showEnterObjets)
            {
                item2.SetActive(true);
            }

            isEnter = true;
            _soundManager.SetLowpass = true;

            // Must come before the renderer scan below, which searches only this object's children
            // for the character's parts.
            _player.CharacterTransform.SetParent(transform);
			_prevPlayerPosition = _player.CharacterTransform.position;
			_prevCameraPosition = Camera.main.transform.position;
			_playerVehicle = _characterCustomizeController.transform.Find("View/vechicle");

			// Static for the whole session; the leave path restores Dynamic once the character's
			// return move completes.
			_player.CharacterTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

			Renderer[] prts = transform.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < prts.Length; i++)
			{
				if (prts[i].name == "head0001") _playerHead = prts[i].transform.parent; else
				if (prts[i].name == "body0001") _playerBody = prts[i].transform.parent; else
				if (prts[i].name == "legs0001") _playerLegs = prts[i].transform.parent; else
				if (prts[i].name == "NameLabel") continue;
			}

            // A fresh, empty session copy rather than a clone of Data, so only worn and owned
            // items can be chosen.
            _dataInstance = ScriptableObject.CreateInstance<CharacterCustomizationDetails>();

            _dataInstance.itemsHead = new List<ItemBodyPartHead>();
            _dataInstance.itemsBody = new List<ItemBodyPartBody>();
            _dataInstance.itemsLegs = new List<ItemBodyPartLegs>();
            _dataInstance.itemsVehicle = new List<ItemBodyPartVehicle>();

            var clientProfile = _services.GetService<IClientManager>().GetPlayerProfile(_player.NetId);
            var inventory = clientProfile.Inventory;

            idHeadEnter = _characterCustomizeController.ItemsHead.uniqueId;
            idBodyEnter = _characterCustomizeController.ItemsBody.uniqueId;
            idLegsEnter = _characterCustomizeController.ItemsLegs.uniqueId;
            idVehicleEnter = _characterCustomizeController.ItemsVehicle != null ? _characterCustomizeController.ItemsVehicle.uniqueId : -1;

            // Worn items go in first, so index 0 of each list is the entry look and ButtonReset
            // returns to it.
            _dataInstance.itemsHead.Add(_characterCustomizeController.ItemsHead);
            _dataInstance.itemsBody.Add(_characterCustomizeController.ItemsBody);
            _dataInstance.itemsLegs.Add(_characterCustomizeController.ItemsLegs);

			// With no worn vehicle, itemsVehicle starts empty and holds only owned vehicles.
			if (_characterCustomizeController.ItemsVehicle != null)
			{
				_dataInstance.itemsVehicle.Add(_characterCustomizeController.ItemsVehicle);
			}

            // Each owned equipment resource adds the catalogue entry at its ItemId to the matching
            // list, unless that id equals the stored entry id for the slot. Resources of any other
            // equipment type are ignored.
            foreach (EquipmentResource resource in inventory.GetResources<EquipmentResource>()) {
                switch(resource.EquipmentType) {
                    case EquipmentTypes.Head:
                        if(idHeadEnter != resource.ItemId)
                            _dataInstance.itemsHead.Add(itemsDatabasePartBody.ItemsHead[resource.ItemId]);
                        break;
				    case EquipmentTypes.Body:
					    if(idBodyEnter != resource.ItemId)
						    _dataInstance.itemsBody.Add(itemsDatabasePartBody.ItemsBody[resource.ItemId]);
					    break;
				    case EquipmentTypes.Legs:
					    if(idLegsEnter != resource.ItemId)
						    _dataInstance.itemsLegs.Add(itemsDatabasePartBody.ItemsLegs[resource.ItemId]);
					    break;
                    case EquipmentTypes.Hover:
					    if(idVehicleEnter != resource.ItemId)
						    _dataInstance.itemsVehicle.Add(itemsDatabasePartBody.ItemsVehicle[resource.ItemId]);
					    break;
                }
            }


            // Each counter shows session list size over catalogue size in two colours. The vehicle
            // pair subtracts one from both sides, so 3 listed out of 5 reads 2/4. The emoji pair
            // uses the inventory's emoji count over the emoji manager's total.
            ModelManager.Instance.GetModel<HallModel>().CountHead = $"<color=#63FFFF>{_dataInstance.itemsHead.Count}</color>/<color=#FF34CE>{itemsDatabasePartBody.ItemsHead.Count}</color>";
            ModelManager.Instance.GetModel<HallModel>().CountBody = $"<color=#63FFFF>{_dataInstance.itemsBody.Count}</color>/<color=#FF34CE>{itemsDatabasePartBody.ItemsBody.Count}</color>";
            ModelManager.Instance.GetModel<HallModel>().CountLegs = $"<color=#63FFFF>{_dataInstance.itemsLegs.Count}</color>/<color=#FF34CE>{itemsDatabasePartBody.ItemsLegs.Count}</color>";
            ModelManager.Instance.GetModel<HallModel>().CountVehicle = $"<color=#63FFFF>{_dataInstance.itemsVehicle.Count - 1}</color>/<color=#FF34CE>{itemsDatabasePartBody.ItemsVehicle.Count - 1}</color>";
            ModelManager.Instance.GetModel<HallModel>().CountEmojis = $"<color=#63FFFF>{inventory.CountEmoji}</color>/<color=#FF34CE>{_services.GetService<IEmojiManager>().AllCount()}</color>";

			// With a vehicle worn, the character view's local y becomes 0 and the legs pivot's
			// local y becomes -2.06. Leaving sets them to 1 and -3 under a stricter condition.
			if (_characterCustomizeController.ItemsVehicle != null)
			{
				corView.transform.localPosition = new Vector3(corView.transform.localPosition.x, 0, corView.transform.localPosition.z);
				var legsPv = corView.legsPivot;
				legsPv.localPosition = new Vector3(legsPv.localPosition.x, -2.06f, legsPv.localPosition.z);
			}
			isMovePlayer = true;
			

			// Both tweens have zero length. The camera tween's OnStart freezes movement and starts
			// the character move. That move's OnComplete applies all four selections and clears
			// isMovePlayer, so badges are placed only after the character reaches its final local
			// spot.
			UIGameplayController.Canvas.worldCamera.transform.DOMove(new Vector3(cameraPosition.position.x, cameraPosition.position.y, Camera.main.transform.position.z), 0).OnStart(()=> {
				_player.EnableMoving = false;
				chView.isMoving = false;
				chView.isMovingCamera = false;
                // Local z is flattened to 0 before the move, which itself only targets x and y in
                // the parent's space.
                _player.CharacterTransform.localPosition = new Vector3(_player.CharacterTransform.localPosition.x, _player.CharacterTransform.localPosition.y, 0);

				_player.CharacterTransform.DOLocalMove(new Vector3(-0.66f, 0.78f, 0), 0).SetEase(Ease.OutBack).OnComplete(() => {
												
					SelectItemHead(_currentHeadIndex);
					SelectItemBody(_currentBodyIndex);
					SelectItemLegs(_currentLegsIndex);
					SelectItemVehicle(_currentVehicleIndex);

					isMovePlayer = false;
				});
			}).OnComplete(() => {
                if(_characterCustomizeController != null) {
                    _characterCustomizeController.SetVehicle(_dataInstance.itemsVehicle[_currentVehicleIndex], false);
                }
            });

            // Zero duration, so the zoom is instant like the moves above.
            UIGameplayController.Canvas.worldCamera.DOOrthoSize(cameraSizeUserCollecions, 0);
            return;
        }
        else
        {
            // Leave path: undoes each entry change and then sends the chosen look to the server.
            ModelManager.Instance.GetModel<InventoryModel>().StopEditMode();
            ModelManager.Instance.GetModel<HallModel>().ShowUserEquipment = false;
			_soundManager.SetLowpass = false;
			transform.localPosition = _defaultPosition;
            background.SetActive(false);
			ModelManager.Instance.GetModel<HallModel>().Interactable = false;
            
            ModelManager.Instance.GetModel<InventoryModel>().InteractableItems(false);
            // ShowActionMission, hidden on entry, is restored only when this PlayerPrefs key
            // exists.
            if(PlayerPrefs.HasKey("IS_END_TUTROAIL")) {
                ModelManager.Instance.GetModel<HallModel>().ShowActionMission = true;
            }
			_animatorPlayer = null;

			ModelManager.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = false;
			_soundManager.PlaySfxSound(sfxButtonExit, 1);
            _Ok.enableSfx = true;

            foreach (var item in showEnterObjets) {
                item.SetActive(false);
            }

            // Cleared so the entry price from Start does not come back; only Start writes that
            // value.
            _lableEntryPrice.text = "";

            // скрываем замочки
            _lockIconHead.SetParent(_lockIconHeadPivote, false);
            // SetParent with false keeps local values, so scale, position and rotation are then
            // reset by hand, matching what ResetTransform does.
            _lockIconHead.gameObject.SetActive(false);            
            _lockIconHead.localScale = Vector3.one;
            _lockIconHead.localPosition = Vector3.zero;
            _lockIconHead.localEulerAngles = Vector3.zero;

            _lockIconBody.SetParent(_lockIconBodyPivote, false);
            _lockIconBody.gameObject.SetActive(false);
            _lockIconBody.localScale = Vector3.one;
            _lockIconBody.localPosition = Vector3.zero;
            _lockIconBody.localEulerAngles = Vector3.zero;

            _lockIconLegs.SetParent(_lockIconLegsPivote, false);
            _lockIconLegs.gameObject.SetActive(false);
            _lockIconLegs.localScale = Vector3.one;
            _lockIconLegs.localPosition = Vector3.zero;
            _lockIconLegs.localEulerAngles = Vector3.zero;

            _lockIconVehicle.SetParent(_lockIconVehiclePivote, false);
            _lockIconVehicle.gameObject.SetActive(false);
            _lockIconVehicle.localScale = Vector3.one;
            _lockIconVehicle.localPosition = Vector3.zero;
            _lockIconVehicle.localEulerAngles = Vector3.zero;

            // скрываем иконки скорости
            _speedIconHead.SetParent(_speedIconHeadPivote, false);
            // Speed badges get the same reset as the locks, so the next session starts from clean
            // pivots.
            _speedIconHead.gameObject.SetActive(false);
            _speedIconHead.localScale = Vector3.one;
            _speedIconHead.localPosition = Vector3.zero;
            _speedIconHead.localEulerAngles = Vector3.zero;

            _speedIconBody.SetParent(_speedIconBodyPivote, false);
            _speedIconBody.gameObject.SetActive(false);
            _speedIconBody.localScale = Vector3.one;
            _speedIconBody.localPosition = Vector3.zero;
            _speedIconBody.localEulerAngles = Vector3.zero;

            _speedIconLegs.SetParent(_speedIconLegsPivote, false);
            _speedIconLegs.gameObject.SetActive(false);
            _speedIconLegs.localScale = Vector3.one;
            _speedIconLegs.localPosition = Vector3.zero;
            _speedIconLegs.localEulerAngles = Vector3.zero;

            _speedIconVehicle.SetParent(_speedIconVehiclePivote, false);
            _speedIconVehicle.gameObject.SetActive(false);
            _speedIconVehicle.localScale = Vector3.one;
            _speedIconVehicle.localPosition = Vector3.zero;
            _speedIconVehicle.localEulerAngles = Vector3.zero;

            // Camera size and position return with zero-length tweens. Movement is re-enabled and
            // this object deactivated only in the completion callback.
            UIGameplayController.Canvas.worldCamera.DOOrthoSize(_prevSizeCamera, 0);
			UIGameplayController.Canvas.worldCamera.transform.DOMove(new Vector3(exitPlayerPos.x, exitPlayerPos.y, _prevCameraPosition.z - 0), 0).OnComplete(()=> {
								
				
				_player.EnableMoving = true;
				chView.isMoving = true;
				chView.isMovingCamera = true;
				gameObject.SetActive(false);
			});
			// Cleared right away, so ChangeInventory stops acting even before the tween callback
			// runs.
			isEnter = false;

			// The leave adjustment needs a vehicle with non-empty Prefabs and Image, while entry
			// only needed a vehicle.
			if (_characterCustomizeController.ItemsVehicle != null && !string.IsNullOrEmpty(_characterCustomizeController.ItemsVehicle.Prefabs) && !string.IsNullOrEmpty(_characterCustomizeController.ItemsVehicle.Image))
			{
				corView.transform.localPosition = new Vector3(corView.transform.localPosition.x, 1, corView.transform.localPosition.z);
				var legsPv = corView.legsPivot;
				legsPv.localPosition = new Vector3(legsPv.localPosition.x, -3f, legsPv.localPosition.z);
			}

			_services.GetService<IGameAnalytics>().UserName = _player.Name;

			// Detaching returns the character to the scene root. Its body becomes dynamic again
			// only when the move completes.
			_player.CharacterTransform.SetParent(null);
			_player.CharacterTransform.DOMove(new Vector3(exitPlayerPos.x, exitPlayerPos.y, 0), 0).OnComplete(()=> {
								
	
				_player.CharacterTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			});

			buttonEnterExit.sprite = icoBtnEnter;

			// Store id -1 marks this inventory session. The four uniqueIds are those of the
			// selected items and are read before the indexes are reset below.
			_services.GetService<IClientTransmitter>().SendChangeAvatar(_player.NetId, -1,
                _dataInstance.itemsHead[_currentHeadIndex].uniqueId,
                _dataInstance.itemsBody[_currentBodyIndex].uniqueId,
                _dataInstance.itemsLegs[_currentLegsIndex].uniqueId,
                _dataInstance.itemsVehicle[_currentVehicleIndex].uniqueId);

            _currentHeadIndex = 0;
            _currentBodyIndex = 0;
            _currentLegsIndex = 0;
            _currentVehicleIndex = 0;
            _characterCustomizeController = null;

            // This path reports -1; Enter's plain leave reports 0.
            _services.GetService<ITutorialManager>().OnExitCustomization(-1);
        }

        // Only the leave path reaches here, because the enter path returned earlier.
        if (_dataInstance != null)
            Destroy(_dataInstance);

        IndicatorViewer.ShowHide(true);
    }

    /// <summary>
    /// Store-based counterpart of LocalEnter. Entering clones Data, moves the worn items to the
    /// front of each list, animates for one second and zooms to size 5. A second call checks the
    /// selections against the store. Unowned priced items fill the purchase box and keep the
    /// session open; otherwise the session ends with one-second tweens, returns to
    /// exitPlayerPosition and sends the store id with the avatar.
    /// </summary>
    public void Enter() {

        // Unlike LocalEnter, this expects services to be set already.
        var _player = _services.GetService<IPlayer>();
        var chView = _player.CharacterView;
        var corView = (chView as CharacterView);
        var chtr = corView.transform;


        if (isMovePlayer) {
            return;
        }

        if (!isEnter) {

            if (!_player.EnableMoving) return;

            _Ok.enableSfx = false;
            IndicatorViewer.ShowHide(false);
            _prevSizeCamera = UIGameplayController.Canvas.worldCamera.orthographicSize;

            

            int namesStoreID = _services.GetService<IStoreManager>().GetNamesStore();
            var item = _services.GetService<IStoreManager>().GetStore(namesStoreID).GetData().ItemsConteiner[0].Items[0];
            int index = 0;
            string text = LocalizationManager.GetTranslation("CustomizationStore/button_changename_lable");
            foreach (var VARIABLE in item.OverridePurchasePrice) {
                text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                index++;

                if (index != item.OverridePurchasePrice.Length) {
                    text += ",";
                }
            }

            if (_labelButtonName != null) {
                _labelButtonName.text = text;
            }

            _characterCustomizeController = chView.GetCustomizeController();
            _playerSkinView = corView.PlayerSkinView;
            _animatorPlayer = _player.CharacterView.GetCustomizeController().AnimatorPlayer;

            ModelManager.Instance.GetModel<HallModel>().Interactable = true;

            // Here item interaction is switched on; LocalEnter starts edit mode instead.
            ModelManager.Instance.GetModel<InventoryModel>().InteractableItems(true);

			// Reads _storeData.Id, so a StoreSceneStatic must have been found in Start.
			_services.GetService<IGameAnalytics>().Screen("dressing_room", new Dictionary<string, object>() { { "id", _storeData.Id } }); // анатлитика

			if (ModelManager.Instance.GetModel<HallModel>().ShowActionMission) {
                ModelManager.Instance.GetModel<HallModel>().ShowActionMission = false;
            }

            buttonEnterExit.sprite = icoBtnExit;

            _defaultPosition = transform.localPosition;

            transform.localPosition = new Vector3(_defaultPosition.x, _defaultPosition.y, -80);
            background.SetActive(true);
            ModelManager.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = true;

            foreach (var item2 in showEnterObjets) {
                item2.SetActive(true);
            }

            isEnter = true;
            _soundManager.SetLowpass = true;

            _player.CharacterTransform.SetParent(transform);
            _prevPlayerPosition = _player.CharacterTransform.position;
            _prevCameraPosition = Camera.main.transform.position;
            _playerVehicle = _characterCustomizeController.transform.Find("View/vechicle");

            _player.CharacterTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

            Renderer[] prts = transform.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < prts.Length; i++) {
                if (prts[i].name == "head0001") _playerHead = prts[i].transform.parent; else
                if (prts[i].name == "body0001") _playerBody = prts[i].transform.parent; else
                if (prts[i].name == "legs0001") _playerLegs = prts[i].transform.parent; else
                if (prts[i].name == "NameLabel") continue;
            }

            // Instantiate clones Data, so the removals and inserts below leave the authored asset
            // unchanged.
            _dataInstance = Instantiate(Data);
            
            idHeadEnter = _characterCustomizeController.ItemsHead.uniqueId;
            idBodyEnter = _characterCustomizeController.ItemsBody.uniqueId;
            idLegsEnter = _characterCustomizeController.ItemsLegs.uniqueId;
            idVehicleEnter = _characterCustomizeController.ItemsVehicle != null ? _characterCustomizeController.ItemsVehicle.uniqueId : -1;

            // The worn head, if Data lists it, is removed and then reinserted at index 0, so it
            // appears once and first. If Data does not list it, it is still added at index 0.
            var item5 = _dataInstance.itemsHead.Where(item => item.uniqueId == _characterCustomizeController.ItemsHead.uniqueId).FirstOrDefault();
            if (item5 != null) {
                _dataInstance.itemsHead.Remove(item5);
            }
            var item6 = _dataInstance.itemsBody.Where(item => item.uniqueId == _characterCustomizeController.ItemsBody.uniqueId).FirstOrDefault();
            if (item6 != null) {
                _dataInstance.itemsBody.Remove(item6);
            }
            var item7 = _dataInstance.itemsLegs.Where(item => item.uniqueId == _characterCustomizeController.ItemsLegs.uniqueId).FirstOrDefault();
            if (item7 != null) {
                _dataInstance.itemsLegs.Remove(item7);
            }

            // Vehicles are reordered only when one is worn; otherwise Data's order is kept and
            // index 0 is its first vehicle.
            if (_characterCustomizeController.ItemsVehicle != null) {
                var item8 = _dataInstance.itemsVehicle.Where(item => item.uniqueId == _characterCustomizeController.ItemsVehicle.uniqueId).FirstOrDefault();
                if (item8 != null) {
                    _dataInstance.itemsVehicle.Remove(item8);
                }

                _dataInstance.itemsVehicle.Insert(0, _characterCustomizeController.ItemsVehicle);
            }

            _dataInstance.itemsHead.Insert(0, _characterCustomizeController.ItemsHead);
            _dataInstance.itemsBody.Insert(0, _characterCustomizeController.ItemsBody);
            _dataInstance.itemsLegs.Insert(0, _characterCustomizeController.ItemsLegs);
            

            if (_characterCustomizeController.ItemsVehicle != null) {
                corView.transform.localPosition = new Vector3(corView.transform.localPosition.x, 0, corView.transform.localPosition.z);
                var legsPv = corView.legsPivot;
                legsPv.localPosition = new Vector3(legsPv.localPosition.x, -2.06f, legsPv.localPosition.z);
            }
            isMovePlayer = true;

            // One-second camera move with OutBack easing on the character. Selection waits for the
            // character's move to complete, as in LocalEnter.
            UIGameplayController.Canvas.worldCamera.transform.DOMove(new Vector3(cameraPosition.position.x, cameraPosition.position.y, Camera.main.transform.position.z), 1).OnStart(() => {
                _player.EnableMoving = false;
                chView.isMoving = false;
                chView.isMovingCamera = false;
                _player.CharacterTransform.localPosition = new Vector3(_player.CharacterTransform.localPosition.x, _player.CharacterTransform.localPosition.y, 0);

                _player.CharacterTransform.DOLocalMove(new Vector3(-0.66f, 0.78f, 0), 1).SetEase(Ease.OutBack).OnComplete(() => {

                    SelectItemHead(_currentHeadIndex);
                    SelectItemBody(_currentBodyIndex);
                    SelectItemLegs(_currentLegsIndex);
                    SelectItemVehicle(_currentVehicleIndex);

                    isMovePlayer = false;
                });
            }).OnComplete(() => {
                if (_characterCustomizeController != null) {
                    _characterCustomizeController.SetVehicle(_dataInstance.itemsVehicle[_currentVehicleIndex], false);
                }
            });

            // Fixed size 5, not cameraSizeUserCollecions.
            UIGameplayController.Canvas.worldCamera.DOOrthoSize(5, 1);
            return;

        }
        else {
			// Leave request: the store is read again from StoreSceneStatic and paired with the ids
			// of the four selections.
			var storeData = GetComponent<StoreSceneStatic>().GetData();
			var idHead = _dataInstance.itemsHead[_currentHeadIndex].Id;
			var idBody = _dataInstance.itemsBody[_currentBodyIndex].Id;
			var idLegs = _dataInstance.itemsLegs[_currentLegsIndex].Id;
			var idVehicle = _dataInstance.itemsVehicle[_currentVehicleIndex].Id;

			// All four flags are cleared first, so only slots found payable below end up marked.
			var buyEquipmentBoxModel = ModelManager.Instance.GetModel<BuyEquipmentBoxModel>();
			buyEquipmentBoxModel.IsHideItemHead = false;
			buyEquipmentBoxModel.IsHideItemBody = false;
			buyEquipmentBoxModel.IsHideItemLegs = false;
			buyEquipmentBoxModel.IsHideItemVehicle = false;
			buyEquipmentBoxModel.IdStore = storeData.Id;

			var item1 = storeData.GetItemOnConteiner(idHead);
			var item2 = storeData.GetItemOnConteiner(idBody);
			var item3 = storeData.GetItemOnConteiner(idLegs);
			var item4 = storeData.GetItemOnConteiner(idVehicle);

			bool isActiveEquipmentBox = false;

			// A slot is considered when the store sells it and the player lacks it. Its id and
			// speed text are set even when the item is free. Only a non-empty price list marks it,
			// sets its icon and button text, and opens the box.
			if (item1 != null && !IsContainItemInventory(EquipmentTypes.Head, item1.Item.Result.Id)) {
				buyEquipmentBoxModel.IdItemHead = item1.Item.Result.Id;

                var currentItem = _dataInstance.itemsHead[_currentHeadIndex];

                //SPEED
                float speedMultiplier = currentItem.SpeedMultiplier;
                if (speedMultiplier != 0) {
                    if (speedMultiplier > 0) {
                        // Same speed text format as the badge: up sprite with a plus sign, or down
                        // sprite with the negative value.
                        buyEquipmentBoxModel.LableHeadInfo = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
                    }
                    else {
                        buyEquipmentBoxModel.LableHeadInfo = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
                    }
                }
                else {
                    buyEquipmentBoxModel.LableHeadInfo = "";
                }

                var newEquipmentResource = new EquipmentResource(EquipmentTypes.Head, item1.Item.Result.Id);

                    if(item1.OverridePurchasePrice.Length > 0) {
                        isActiveEquipmentBox = true;

                        buyEquipmentBoxModel.IconHead = item1.Item.Result.Image;
                        buyEquipmentBoxModel.IsHideItemHead = true;
                        // Localized buy prefix followed by comma-separated prices. For example,
                        // 100 coins and 5 crystals give the prefix, 100, a comma, then 5, each
                        // with its colour and sprite.
                        string text = LocalizationManager.GetTranslation("BuyEquipmentBox/Button_Buy");
                        int index = 0;
                        foreach (var VARIABLE in item1.OverridePurchasePrice) {
                            text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                            index++;

                            if (index != item1.OverridePurchasePrice.Length) {
                                text += ",";
                            }
                        }
                        buyEquipmentBoxModel.LableHeadButtonBuy = text;
                    }
                    else {
                        buyEquipmentBoxModel.IsHideItemHead = false;
                    }
			}

			if (item2 != null && !IsContainItemInventory(EquipmentTypes.Body, item2.Item.Result.Id)) {
				buyEquipmentBoxModel.IdItemBody = item2.Item.Result.Id;

                var currentItem = _dataInstance.itemsBody[_currentBodyIndex];

                //SPEED
                float speedMultiplier = currentItem.SpeedMultiplier;
                if (speedMultiplier != 0) {
                    if (speedMultiplier > 0) {
                        buyEquipmentBoxModel.LableBodyInfo = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
                    }
                    else {
                        buyEquipmentBoxModel.LableBodyInfo = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
                    }
                }
                else {
                    buyEquipmentBoxModel.LableBodyInfo = "";
                }

                var newEquipmentResource = new EquipmentResource(EquipmentTypes.Body, item2.Item.Result.Id);

                    if(item2.OverridePurchasePrice.Length > 0) {
                        isActiveEquipmentBox = true;

                        buyEquipmentBoxModel.IconBody = item2.Item.Result.Image;
                        buyEquipmentBoxModel.IsHideItemBody = true;
                        string text = LocalizationManager.GetTranslation("BuyEquipmentBox/Button_Buy");
                        int index = 0;
                        foreach (var VARIABLE in item2.OverridePurchasePrice) {
                            text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                            index++;

                            if (index != item2.OverridePurchasePrice.Length) {
                                text += ",";
                            }
                        }
                        buyEquipmentBoxModel.LableBodyButtonBuy = text;
                    }
                    else {
                        buyEquipmentBoxModel.IsHideItemBody = false;
                    }
			}

			if (item3 != null && !IsContainItemInventory(EquipmentTypes.Legs, item3.Item.Result.Id)) {
				var newEquipmentResource = new EquipmentResource(EquipmentTypes.Legs, item3.Item.Result.Id);
				buyEquipmentBoxModel.IdItemLegs = item3.Item.Result.Id;

                var currentItem = _dataInstance.itemsLegs[_currentLegsIndex];

                //SPEED
                float speedMultiplier = currentItem.SpeedMultiplier;
                if (speedMultiplier != 0) {
                    if (speedMultiplier > 0) {
                        buyEquipmentBoxModel.LableLegsInfo = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
                    }
                    else {
                        buyEquipmentBoxModel.LableLegsInfo = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
                    }
                }
                else {
                    buyEquipmentBoxModel.LableLegsInfo = "";
                }

                if (item3.OverridePurchasePrice.Length > 0) {
                    isActiveEquipmentBox = true;

                    buyEquipmentBoxModel.IconLegs = item3.Item.Result.Image;
                    buyEquipmentBoxModel.IsHideItemLegs = true;
                    string text = LocalizationManager.GetTranslation("BuyEquipmentBox/Button_Buy");
                    int index = 0;
                    foreach (var VARIABLE in item3.OverridePurchasePrice) {
                        text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", BmHelper.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                        index++;

                        if (index != item3.OverridePurchasePrice.Length) {
                            text += ",";
                        }
                    }
                    buyEquipmentBoxModel.LableLegsButtonBuy = text;
                }
                else {
                    buyEquipmentBoxModel.IsHideItemLegs = false;
                }
			}

			if (item4 != null && !IsContainItemInventory(EquipmentTypes.Hover, item4.Item.Result.Id)) {
				var newEquipmentResource = new EquipmentResource(EquipmentTypes.Hover, item4.Item.Result.Id);
				buyEquipmentBoxModel.IdItemVehicle = item4.Item.Result.Id;

                var currentItem = _dataInstance.itemsVehicle[_currentVehicleIndex];

                //SPEED
                float speedMultiplier = currentItem.SpeedMultiplier;
                if (speedMultiplier != 0) {
                    if (speedMultiplier > 0) {
                        buyEquipmentBoxModel.LableVehicleInfo = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", speedMultiplier);
                    }
                    else {
                        buyEquipmentBoxModel.LableVehicleInfo = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", speedMultiplier);
                    }
                }
                else {
                    buyEquipmentBoxModel.LableVehicleInfo = "";
                }

                if (item4.OverridePurchasePrice.Length > 0) {
                    isActiveEquipmentBox = true;

                    buyEquipmentBoxModel.IconVehicle = item4.Item.Result.Image;
                    buyEquipmentBoxModel.IsHideItemVehicle = true;
                    string text = LocalizationManager.GetTranslation("BuyEquipmentBox/Button_Buy");
                    int index = 0;
                    foreach (var VARIABLE in item4.OverridePurchasePrice) {
                        text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(VARIABLE.Currency.TextColor), VARIABLE.Amount, VARIABLE.Currency.TextTagName);

                        index++;

                        if (index != item4.OverridePurchasePrice.Length) {
                            text += ",";
                        }
                    }
                    buyEquipmentBoxModel.LableVehicleButtonBuy = text;
                }
                else {
                    buyEquipmentBoxModel.IsHideItemVehicle = false;
                }
			}

            // The sound plays, every button is frozen, the view opens, and OnHideViewEquipmentBox
            // is attached to the view's disable event so buttons return when the box closes.
            // Returning here skips the final Destroy, so the session and _dataInstance stay alive
            // for ChangeInventory to update.
            if (isActiveEquipmentBox) {
                _soundManager.PlaySfxSound(sfxButtonEquipment, 1);
                EnabledAllButtons(false);

                ModelManager.Instance.GetModel<BuyEquipmentBoxModel>().ShowHide = true;
                ViewManager.Instance.ShowView<BuyEquipmentBoxModel>();

				_services.GetService<IGameAnalytics>().Screen("skin_buy_window", null); // анатлитика

				ViewManager.Instance.GetView<BuyEquipmentBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideViewEquipmentBox;
                return;
            }
            else {

                // Nothing to pay for: the session closes here, much as in LocalEnter.
                _soundManager.SetLowpass = false;
                transform.localPosition = _defaultPosition; 
                background.SetActive(false);
                ModelManager.Instance.GetModel<HallModel>().Interactable = false;

                ModelManager.Instance.GetModel<InventoryModel>().InteractableItems(false);
                if (PlayerPrefs.HasKey("IS_END_TUTROAIL")) {
                    ModelManager.Instance.GetModel<HallModel>().ShowActionMission = true;
                }
                _animatorPlayer = null;
                 
                ModelManager.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = false;
                _soundManager.PlaySfxSound(sfxButtonExit, 1);
                _Ok.enableSfx = true;
                foreach (var item in showEnterObjets) {
                    item.SetActive(false);
                }

                _lableEntryPrice.text = "";

                // скрываем замочки
                _lockIconHead.SetParent(_lockIconHeadPivote, false);
                _lockIconHead.gameObject.SetActive(false);
                _lockIconHead.localScale = Vector3.one;
                _lockIconHead.localPosition = Vector3.zero;
                _lockIconHead.localEulerAngles = Vector3.zero;

                _lockIconBody.SetParent(_lockIconBodyPivote, false);
                _lockIconBody.gameObject.SetActive(false);
                _lockIconBody.localScale = Vector3.one;
                _lockIconBody.localPosition = Vector3.zero;
                _lockIconBody.localEulerAngles = Vector3.zero;

                _lockIconLegs.SetParent(_lockIconLegsPivote, false);
                _lockIconLegs.gameObject.SetActive(false);
                _lockIconLegs.localScale = Vector3.one;
                _lockIconLegs.localPosition = Vector3.zero;
                _lockIconLegs.localEulerAngles = Vector3.zero;

                _lockIconVehicle.SetParent(_lockIconVehiclePivote, false);
                _lockIconVehicle.gameObject.SetActive(false);
                _lockIconVehicle.localScale = Vector3.one;
                _lockIconVehicle.localPosition = Vector3.zero;
                _lockIconVehicle.localEulerAngles = Vector3.zero;

                // скрываем иконки скорости

                _speedIconHead.SetParent(_speedIconHeadPivote, false);
                _speedIconHead.gameObject.SetActive(false);
                _speedIconHead.localScale = Vector3.one;
                _speedIconHead.localPosition = Vector3.zero;
                _speedIconHead.localEulerAngles = Vector3.zero;

                _speedIconBody.SetParent(_speedIconBodyPivote, false);
                _speedIconBody.gameObject.SetActive(false);
                _speedIconBody.localScale = Vector3.one;
                _speedIconBody.localPosition = Vector3.zero;
                _speedIconBody.localEulerAngles = Vector3.zero;

                _speedIconLegs.SetParent(_speedIconLegsPivote, false);
                _speedIconLegs.gameObject.SetActive(false);
                _speedIconLegs.localScale = Vector3.one;
                _speedIconLegs.localPosition = Vector3.zero;
                _speedIconLegs.localEulerAngles = Vector3.zero;

                _speedIconVehicle.SetParent(_speedIconVehiclePivote, false);
                _speedIconVehicle.gameObject.SetActive(false);
                _speedIconVehicle.localScale = Vector3.one;
                _speedIconVehicle.localPosition = Vector3.zero;
                _speedIconVehicle.localEulerAngles = Vector3.zero;

                UIGameplayController.Canvas.worldCamera.DOOrthoSize(_prevSizeCamera, 1);
                // Camera and character both head to exitPlayerPosition over one second. This
                // object stays active, unlike after LocalEnter's leave.
                UIGameplayController.Canvas.worldCamera.transform.DOMove(new Vector3(exitPlayerPosition.position.x, exitPlayerPosition.position.y, _prevCameraPosition.z - 0), 1).OnComplete(() => {

                    _player.EnableMoving = true;
                    chView.isMoving = true;
                    chView.isMovingCamera = true;
                });
                // Cleared before the tweens finish, as in LocalEnter.
                isEnter = false;


                 

                if (_characterCustomizeController.ItemsVehicle != null && !string.IsNullOrEmpty(_characterCustomizeController.ItemsVehicle.Prefabs) && !string.IsNullOrEmpty(_characterCustomizeController.ItemsVehicle.Image)) {
                    corView.transform.localPosition = new Vector3(corView.transform.localPosition.x, 1, corView.transform.localPosition.z);
                    var legsPv = corView.legsPivot;
                    legsPv.localPosition = new Vector3(legsPv.localPosition.x, -3f, legsPv.localPosition.z);
                }

                _services.GetService<IGameAnalytics>().UserName = _player.Name;

                _player.CharacterTransform.SetParent(null);
                _player.CharacterTransform.DOMove(new Vector3(exitPlayerPosition.position.x, exitPlayerPosition.position.y, 0), 1).OnComplete(() => {


                    _player.CharacterTransform.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                });

                buttonEnterExit.sprite = icoBtnEnter;

                // The store id goes with the avatar, whereas LocalEnter sends -1.
                _services.GetService<IClientTransmitter>().SendChangeAvatar(_player.NetId, storeData.Id,
                    _dataInstance.itemsHead[_currentHeadIndex].uniqueId,
                    _dataInstance.itemsBody[_currentBodyIndex].uniqueId,
                    _dataInstance.itemsLegs[_currentLegsIndex].uniqueId,
                    _dataInstance.itemsVehicle[_currentVehicleIndex].uniqueId);

                _currentHeadIndex = 0;
                _currentBodyIndex = 0;
                _currentLegsIndex = 0;
                _currentVehicleIndex = 0;
                _characterCustomizeController = null;

                _services.GetService<ITutorialManager>().OnExitCustomization(0);
            }
        }

        // Reached only after a plain leave; the purchase-box branch and the enter branch both
        // returned earlier.
        if (_dataInstance != null)
            Destroy(_dataInstance);
        IndicatorViewer.ShowHide(true);
    }

    /// <summary>
    /// Called when the purchase box is disabled. It re-enables input and unsubscribes itself, so
    /// each opening of the box has exactly one handler attached.
    /// </summary>
    public void OnHideViewEquipmentBox() {
        EnabledAllButtons(true);
        ViewManager.Instance.GetView<BuyEquipmentBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideViewEquipmentBox;
    }

    /// <summary>
    /// Gives a badge an identity local transform after it returns to its pivot with SetParent(…,
    /// true), which leaves leftover offsets from the character.
    /// </summary>
    void ResetTransform(Transform trans) {
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localEulerAngles = Vector3.zero;
    }
}
