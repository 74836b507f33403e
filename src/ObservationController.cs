/*
 * Lets the player pay for a timed zoomed-out view through the world camera. Once services are
 * ready, it caches the sound manager and store data and fills the price label from the first
 * item's currency costs. Open charges through Buy, zooms the camera to cameraSize over one second,
 * waits durationShow seconds and then calls Close. Close zooms back to the saved size over
 * speedChange seconds and then re-enables player movement. _isOpen makes repeated Open or Close
 * calls do nothing, and OnInitAllServices must run before Open because Buy and the sounds use the
 * cached services.
 */
using DG.Tweening;
using Game;
using I2.Loc;
using TMPro;
using UnityEngine;
using EVLAVIK;

public class ObservationController : MonoBehaviour
{
	[SerializeField] private TextMeshPro _labelPrice;
	public Sounds sfxIn = Sounds.ok;
	public Sounds sfxOut = Sounds.ok;
	public float speedChange = 1f;
	public float cameraSize = 20f;
	public float durationShow = 5f;

	private bool _isOpen = false;
	private float _prevSize;

	private IServices _services;
	private IPlayer _player;
	private ICharacterView chView;
	private ISoundManager _soundManager;
	private StoreDetails _storeDetails;

	private void OnEnable()
	{
		ClientNetworkManager.OnInitAllServices += OnInitAllServices;
	}

	private void OnDisable()
	{
		ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
	}

	private void OnInitAllServices(IServices services)
	{
		_services = services;
		_soundManager = _services.GetService<ISoundManager>();
		_storeDetails = GetComponent<StoreSceneStatic>().GetData();

		var itemSkin = _storeDetails.ItemsConteiner[0].Items[0];
		int ind = 0;
		string text = "";
		foreach (CurrencyDefinition currencydef in itemSkin.OverridePurchasePrice)
		{
			// Each cost becomes its amount in the currency's text colour, followed by that
			// currency's sprite tag.
			text += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(currencydef.Currency.TextColor), currencydef.Amount, currencydef.Currency.TextTagName);
			// ++ind equals Length only on the last entry, so with two prices a comma follows the
			// first one but not the second.
			if (++ind != itemSkin.OverridePurchasePrice.Length)
				text += ",";
		}

		if (_labelPrice != null)
			_labelPrice.text = text;
	}

	public void Open()
	{
		if (!_isOpen)
		{
			// A failed purchase leaves _isOpen false, so the view can be tried again.
			if (!Buy())
				return;

			_isOpen = true;

			// Saved before the tween starts so Close can return the camera to this size.
			_prevSize = UIGameplayController.Canvas.worldCamera.orthographicSize;

			_soundManager.PlaySfxSound(sfxIn);

			UIGameplayController.Canvas.worldCamera.DOOrthoSize(cameraSize, 1f).OnComplete(() =>
			{
				DOVirtual.DelayedCall(durationShow, () =>
				{
					Close();
				});
			});

			// The player and character view are fetched on the first successful open and reused by
			// Close's callback.
			if (_player == null)
			{
				_player = _services.GetService<IPlayer>();
				chView = _player.CharacterView;
			}

			_player.EnableMoving = false;

			chView.isMoving = false;
			chView.isMovingCamera = false;
		}
	}

	public void Close()
	{
		if (_isOpen)
		{
			_isOpen = false;

			_soundManager.PlaySfxSound(sfxOut);
			UIGameplayController.Canvas.worldCamera.DOOrthoSize(_prevSize, speedChange).OnComplete(() =>
			{
				// Movement is restored only after the zoom-back tween completes.
				_player.EnableMoving = true;
				chView.isMoving = true;
				chView.isMovingCamera = true;
			});
		}
	}

	/// <summary>
	/// Returns true after sending the purchase request; otherwise it shows a no-resources dialog
	/// and returns false.
	/// </summary>
	public bool Buy()
	{
		byte typeStoreNoCoins;
		var player = _services.GetService<IPlayer>();
		var IdItemSkin = _storeDetails.Id;
		var itemSkin = _storeDetails.ItemsConteiner[0].Items[0];

		// typeStoreNoCoins receives the currency that the check reports as lacking, and the dialog
		// callback reads it.
		if (_services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory.СheckForCoins(itemSkin.OverridePurchasePrice, out typeStoreNoCoins))
		{
			foreach (var itemRes in itemSkin.OverridePurchasePrice)
			{
				// The amount is negated so the notification shows a deduction.
				CurrencyResource resourceBuy = new CurrencyResource(itemRes.Currency.CurrencyType, itemRes.Amount * -1);
				NotificationManager.Instance.ShowResources(resourceBuy);
			}

			_services.GetService<IGameAnalytics>().ReportBinocularsUse(IdItemSkin, itemSkin.OverridePurchasePrice);
			_services.GetService<IClientTransmitter>().BuyItem(player.NetId, IdItemSkin, -1, GameResourceTypes.None, -1, -1, "", false, null, 0, StoreItemTypes.Observation);
			return true;
		}
		else
		{
			DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "", DialogBoxModel.Buttons.Ok, null, () =>
			{
				HallModel _hallModel = Singleton<ModelManager>.Instance.GetModel<HallModel>();

				// The dialog's Ok action opens the shop for the lacking currency. For likes, it
				// opens shares only when GetItemLikes returns something other than -1, and
				// otherwise shows a second dialog. Other currency values do nothing.
				switch ((CurrencyTypes)typeStoreNoCoins)
				{
					case CurrencyTypes.Coins:
						_hallModel.ShopGold();
						break;
					case CurrencyTypes.Crystals:
						_hallModel.ShopCrystal();
						break;
					case CurrencyTypes.Diamond:
						_hallModel.ShopRubin();
						break;
					case CurrencyTypes.Like:
						var countGet = _services.GetService<ISharesManager>().GetItemLikes();
						if (countGet != -1)
							_hallModel.InitShares(countGet);
						else
							DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "", DialogBoxModel.Buttons.Ok, null, () =>
							{

							}, null, null);
						break;
				}
			}, null, null);
		}
		return false;
	}
}
