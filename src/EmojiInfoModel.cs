/*
 * Holds the icon and item id for an emoji info view. The constructor resolves the scene's Services
 * component and the client transmitter, so the model must be created after that component exists.
 * Buy has an empty body.
 */
using Game;
public class EmojiInfoModel : EVLAVIK.DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    public int IdItem;

    public EmojiInfoModel()
    {
        var serv = UnityEngine.Object.FindObjectOfType<Game.Services>();
        if (serv != null)
        {
            _services = serv.GetComponent<IServices>();
        }
        else
        {
            UnityEngine.Debug.Log("EmojiInfoModel no finde Services");
        }
        _clientTransmitter = _services.GetService<IClientTransmitter>();
    }

    public string Icon
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public void Buy()
    {
    }

}
