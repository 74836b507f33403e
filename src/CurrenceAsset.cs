/*
 * Describes currencies as editor-made assets, collects them in a database asset and expresses
 * prices as arrays of currency-and-amount pairs. CurrencyDatabase answers lookups by name, type or
 * id by scanning its authored list. It implements ICurrencyManager, whose callers must pass
 * services to Init before IsInitialized reports true. CurrencyDefinition is the price unit that
 * store items reuse, and GetAllCoins turns a price array into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;


#region Currency

[Serializable]
[CreateAssetMenu(menuName = "Item/Currency", fileName = "Generic Currency Name")]
public class Currency : ScriptableObject, IStoreItem
{
    [UniqueIdentifier]
    public int uniqueId;

    [SerializeField]
    private string _inAppId;

    [SerializeField]
    private GameResourceTypes _gameResourceType;

    [SerializeField]
    private CurrencyTypes _currencyType;

    [SerializeField]
    private string _name;

    [PreviewTexture(100)]
    [SerializeField]
    private string _image;

    /// <summary>
    /// Starts at uint.MaxValue and keeps it unless the asset or code sets another value.
    /// </summary>
    [SerializeField]
    private uint _value = uint.MaxValue;

    /// <summary>
    /// The cost of this currency, given as amounts of currency assets.
    /// </summary>
    [SerializeField]
    private CurrencyDefinition[] _purchasePrice;

	public string TextTagName;

	public Color32 TextColor;
    public int Id
    {
        get
        {
            return uniqueId;
        }
    }

    public string InAppId
    {
        get
        {
            return _inAppId;
        }
        set
        {
            _inAppId = value;
        }
    }

    public GameResourceTypes GameResourceType
    {
        get
        {
            return _gameResourceType;
        }
        set
        {
            _gameResourceType = value;
        }
    }

    public CurrencyTypes CurrencyType
    {
        get { return _currencyType; }
        set { _currencyType = value; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string Image
    {
        get { return _image; }
        set { _image = value; }
    }

    public uint Value
    {
        get { return _value; }
        set { _value = value; }
    }

    public CurrencyDefinition[] PurchasePrice
    {
        get
        {
            return _purchasePrice;
        }
        set
        {
            _purchasePrice = value;
        }
    }
}

[Serializable]
[CreateAssetMenu(menuName = "CurrencyDatabase", fileName = "CurrencyDatabase Data")]
public class CurrencyDatabase : ScriptableObject, ICurrencyManager
{
    /// <summary>
    /// Every lookup below scans this list in order and takes the first match, so a later entry with
    /// a repeated id, name or type is never returned.
    /// </summary>
    public List<Currency> currencys;

    private IServices _services;

    void ICurrencyManager.Init(IServices services)
    {
        _services = services;
    }

    /// <summary>
    /// Becomes true once Init has received a non-null services object; Init with null leaves it
    /// false.
    /// </summary>
    bool ICurrencyManager.IsInitialized => _services != null;

    /// <summary>
    /// Maps a currency id to its type number; an id that is not a currency gives -1, so inventory
    /// lookups by emoji or equipment id match no currency.
    /// </summary>
    int ICurrencyManager.GetCurrencyTypes(int id)
    {
        var currency = currencys.FirstOrDefault(o => o.Id == id);
        return currency != null ? (int)currency.CurrencyType : -1;
    }

    /// <summary>
    /// Matches Name exactly and case-sensitively; First throws InvalidOperationException when
    /// nothing matches, where GetCurrencyTypes returns -1 instead.
    /// </summary>
    public Currency GetCurrency(string name)
    {
        return currencys.Where(o => o.Name == name).First();
    }

    /// <summary>
    /// Same rule as the name overload: the first currency of that type wins, and a type with no
    /// asset throws.
    /// </summary>
    public Currency GetCurrency(CurrencyTypes type)
    {
        return currencys.Where(o => o.CurrencyType == type).First();
    }

    public Currency GetCurrency(int id)
    {
        return currencys.Where(o => o.Id == id).First();
    }
}

[Serializable]
public class CurrencyDefinition
{
    /// <summary>
    /// Parameterless form: Currency stays null and Amount keeps its field default of 1.
    /// </summary>
    public CurrencyDefinition()
    {
    }

    public CurrencyDefinition(Currency currency, int amount)
    {
        Currency = currency;
        Amount = amount;
    }

	public string InAppId;
    public float InAppAmount;
    public Currency Currency;
    public int Amount = 1;

    /// <summary>
    /// Writes each entry as its currency type name, "=", the amount and a comma, skipping Dollar
    /// entries. For example, a non-Dollar entry of amount 5 followed by a Dollar entry of amount 2
    /// gives "TypeName=5,", with the trailing comma kept. An empty array gives an empty string, and
    /// an entry without a Currency throws.
    /// </summary>
    public static string GetAllCoins(CurrencyDefinition[] coins)
    {
        string res = "";
        for (int i = 0; i < coins.Length; i++)
        {
            if (coins[i].Currency.CurrencyType != CurrencyTypes.Dollar)
            {
                res += string.Format("{0}={1},", coins[i].Currency.CurrencyType.ToString(), coins[i].Amount);
            }
        }
        return res;
    }
}
#endregion
