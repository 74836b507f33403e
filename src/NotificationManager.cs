/*
 * Each public method formats one notice from signed amounts and sprite tags named by a currency,
 * an emoji or a given tag. Show then adds the notice to a bounded history and writes it to Unity's
 * log; nothing is drawn here. Instance and the history limit are set in Awake.
 */
using System.Collections.Generic;
using Game;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The short notices of the hall (resources gained or spent, purchases, smiles sent); the latest
/// ones are kept as the notification history.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance { get; private set; }

    /// <summary>
    /// Copied into the queue in Awake, so a change made later has no effect.
    /// </summary>
    [SerializeField] private int _historyLimit = 30;

    private readonly FixedSizedQueue<string> _history = new FixedSizedQueue<string>();
    private IServices _services;

    public IEnumerable<string> HistoryMessage => _history.Queue;

    private void Awake()
    {
        Instance = this;
        _history.Limit = _historyLimit;
    }

    public void ShowResources(GameResource resource)
    {
        if (resource is CurrencyResource currency)
        {
            var tag = Services.GetService<ICurrencyManager>().GetCurrency(currency.CurrencyType).TextTagName;
            // The format +#;-#;0 adds a sign: 5 gives "+5", -3 gives "-3", 0 gives "0".
            Show($"{currency.Count:+#;-#;0}<sprite=\"{tag}\" index=0>");
        }
    }

    public void ShowBuyEquipment(string textTagName)
    {
        Show($"{LocalizationManager.GetTranslation("Notification/BuyEquipment")} <sprite=\"{textTagName}\" index=0>");
    }

    public void ShowBuySellEmoji(string textTagName, int count)
    {
        Show($"{count:+#;-#;0}<sprite=\"{textTagName}\" index=0>");
    }

    public void ShowSendSmile(string senderName, string receiverName, int smileId)
    {
        var tag = Services.GetService<IEmojiManager>().GetEmoji(smileId).TextTagName;
        Show($"{senderName} <sprite=\"{tag}\" index=0> {receiverName}");
    }

    public void ShowBuySlot()
    {
        Show(LocalizationManager.GetTranslation("Notification/BuySlot"));
    }

    /// <summary>
    /// Looked up with FindObjectOfType on first use and kept once it is found.
    /// </summary>
    private IServices Services => _services ?? (_services = FindObjectOfType<Game.Services>());

    private void Show(string text)
    {
        _history.Enqueue(text);
        Debug.Log("Notification: " + text);
    }
}
