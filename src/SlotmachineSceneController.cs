/*
 * Fills the shared slot machine model from the player's current random bonus and then shows its
 * view. Open depends on OnInitAllServices having stored the services and the currency manager
 * first. The pattern description is chosen by the bonus's pattern id. Its slot prices become a
 * rich-text price string, and each of its reward weights becomes one item model, before the view
 * is shown and scrolled.
 */
using Game;
using Mirror;
using UnityEngine;
using EVLAVIK;

public class SlotmachineSceneController : MonoBehaviour
{
    public RandomBonusPatternDescription _description;
    protected IServices _services;
    private ICurrencyManager _currencyManager;

    private void OnEnable()
    {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
    }

    private void OnDisable()
    {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    void OnInitAllServices(IServices services)
    {
        _services = services;
        _currencyManager = _services.GetService<ICurrencyManager>();
    }

    public void Open()
    {
        var settings = _services.GetService<IClientManager>().GetClientSettings.BonusEventsSettings;
        // BonusPatternId is used directly as an index into Descriptions.
        _description = settings.RandomBonusCollection.Descriptions[_services.GetService<IClientBonusEventsManager>().GetPlayerBonusEventsProfile.RndBonuse.BonusPatternId];

        RandomBonus randomBonet = _services.GetService<IClientBonusEventsManager>().GetPlayerBonusEventsProfile.RndBonuse;

        SlotMachineBoxModel slotMachineBoxModel = ModelManager.Instance.GetModel<SlotMachineBoxModel>();
        slotMachineBoxModel.FooterTitle = "";
        slotMachineBoxModel.isRandom = true;
        slotMachineBoxModel.numBonus = randomBonet.BonusIndex;
        slotMachineBoxModel.timeBonusType = TimeBonusTypes.Random;
        slotMachineBoxModel.randomBonusPatternDescription = _description;
        slotMachineBoxModel.InteractableButtonSpin = true;
        // Any old items are cleared before a new list replaces them.
        if (slotMachineBoxModel.Items != null) slotMachineBoxModel.Items.Clear();

        int i = 0;
        string sprice ="";
        foreach (Vector2Int item in _description.SlotPrice)
        {
            // Each price entry holds a currency code in x and an amount in y, and x is mapped to a
            // currency for its text color and sprite tag. Example: two entries with amounts 5 and
            // 10 produce two color-and-sprite pairs joined by one comma, with none after the last.
            Currency currency = _currencyManager.GetCurrency((CurrencyTypes)(byte)_currencyManager.GetCurrencyTypes(item.x));
            sprice += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", currency.TextColor.ColorToHex(), item.y, currency.TextTagName);
            i++;
            if (i != _description.SlotPrice.Length) sprice += ",";
        }
        slotMachineBoxModel.PriceSpin = sprice;
        slotMachineBoxModel.CountFreeSpeen = _services.GetService<IClientBonusEventsManager>().GetPlayerBonusEventsProfile.RndSpins.ToString();
        // Remaining free spins replace the price text with FREE, and the spin count is still set
        // above.
        if (_services.GetService<IClientBonusEventsManager>().GetPlayerBonusEventsProfile.RndSpins>0)
        {
            slotMachineBoxModel.PriceSpin = "FREE";
        }

        slotMachineBoxModel.Items = new ListModel();
        // сформировать список призов
        for (int i2 = 0; i2 < _description.RewardResourceWeights.Count; ++i2)
        {
            RandomBonusPatternDescription.RewardResourceWeight rewardResourceWeight = _description.RewardResourceWeights[i2];
            // Every reward uses the same background texture; only the content prefab path differs.
            UISlotMachineItemModel model = new UISlotMachineItemModel();
            model.ImagePathBg = "Textures/UI/SlotMachine/block_usual_reward";
            model.ContentPathPrefabs = rewardResourceWeight.PathPrefabsContent;
            slotMachineBoxModel.Items.Add(model);
        }

        _services.GetService<IGameAnalytics>().Screen("slot_machine", null);

        Singleton<ViewManager>.Instance.ShowView<SlotMachineBoxModel>();
        // The win index, the infinite scroll and the buttons are set up in this order after the
        // view is shown.
        slotMachineBoxModel.SetWinIndex(0);
        slotMachineBoxModel.InitInfiniteScroll();
        slotMachineBoxModel.ButtonsShow();
    }
}
