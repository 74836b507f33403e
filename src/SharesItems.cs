/*
 * Describes purchasable bundles as editor assets and converts them to and from a flat JSON form.
 * SharesItem holds one bundle with asset references for prices, emojis, skins, vehicles and coins,
 * and GetExtractData turns those references into id-only SharesItemData. SharesItems keeps the
 * regular and special lists, writes them to SharesDatabase.json in streaming assets, and rebuilds
 * SharesItem instances in memory from loaded data. The rebuild turns each id back into an asset
 * through the currency, emoji and body-part databases, so those three fields must be assigned
 * first.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


using System.Globalization;
using System.IO;
using Game;





/// <summary>
/// One bundle asset; its end date is kept both as the DataEnd text and as the parsed m_dateData.
/// </summary>
[Serializable, CreateAssetMenu(menuName = "Shares/Item", fileName = "SharesItem")]
public class SharesItem : ScriptableObject
{

    public int Id;
    public string DataEnd;
    public string UrlImage;

    public NameData[] NamesLocalization;
    public NameData[] SpecialTitleLocalization;

    public List<CurrencyDefinition> PurchasePrice;
    public PurchaserIAP.ProductData ProductData;
    public List<Emoji> Emojis;
    public List<Skin> Skins;
    public List<Vehicle> Vehicles;
    public List<Coins> Coins;

    /// <summary>
    /// Stays at the default DateTime, year 1, until DataEnd parses.
    /// </summary>
    public DateTime m_dateData= new DateTime();
    /// <summary>
    /// Use is a plain property over _use and is copied into and out of SharesItemData.
    /// </summary>
    bool _use;
    public bool Use { get => _use; set => _use = value; }

    /// <summary>
    /// Editor validation hook that parses DataEnd as day/month/year with a 12-hour clock and an
    /// AM/PM marker in en-US, so a time written 09:30:00 PM becomes hour 21. On failure, DataEnd is
    /// replaced with "No valid date" and m_dateData keeps its earlier value; an empty DataEnd is
    /// left untouched.
    /// </summary>
    public void OnValidate()
    {
        if (!string.IsNullOrEmpty(DataEnd))
        {
            DateTime date = new DateTime();
            if (DateTime.TryParseExact(DataEnd, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out date))
            {
                m_dateData = date;
            }
            else
                DataEnd = "No valid date";
        }
    }

    /// <summary>
    /// Linear scan that returns the first title whose Language matches exactly, case included; an
    /// unknown language gives an empty string.
    /// </summary>
    public string GetName(string language)
    {
        foreach (var item in NamesLocalization)
        {
           
            if (item.Language == language)
                return item.Title;
        }

        return "";
    }

    /// <summary>
    /// Same lookup as GetName, but over SpecialTitleLocalization.
    /// </summary>
    public string GetInfo(string language)
    {
        foreach (var item in SpecialTitleLocalization)
        {

            if (item.Language == language)
                return item.Title;
        }

        return "";
    }

    /// <summary>
    /// Turns the asset references into ids for serialization. The localization arrays are assigned,
    /// not rebuilt, so the data and this asset share the same array objects.
    /// </summary>
    public SharesItemData GetExtractData()
    {
        SharesItemData data = new SharesItemData();

        data.Id = this.Id;
        data.DataEnd = this.DataEnd;
        data.NamesLocalization = NamesLocalization;
        data.SpecialTitleLocalization = SpecialTitleLocalization;
        data.UrlImage = UrlImage;
        data.Use = Use;
        data.InAppData = ProductData;



        List<PriceData> dataPrices = new List<PriceData>();

        List<EmojiData> dataEmojis = new List<EmojiData>();
        List<SkinData> dataSkins = new List<SkinData>();
        List<VehicleData> dataVehicles = new List<VehicleData>();
        List<CoinsData> dataCoins = new List<CoinsData>();
        // Each price becomes a currency id, an amount and an in-app id; the currency reference
        // must be set, or reading its Id throws.
        foreach (var item in PurchasePrice)
        {
            dataPrices.Add(new PriceData { Id = item.Currency.Id, Count = item.Amount,IdInApp=item.InAppId });
        }
        foreach (var item in Emojis)
        {
            dataEmojis.Add(new EmojiData { Id = item.emoji.Id, Count = item.count });
        }
        foreach (var item in Coins)
        {
            dataCoins.Add(new CoinsData { Id = item.coins.Id, Count = item.count });
        }
        // Skin parts are the only references checked for null: an unset head, body or legs leaves
        // that id at SkinData's default.
        foreach (var item in Skins)
        {
            SkinData skin = new SkinData();
            
            if (item.head != null)
                skin.IdHead = item.head.Id;
            if (item.body != null)
                skin.IdBody = item.body.Id;
            if (item.legs != null)
                skin.IdLegs = item.legs.Id;


            dataSkins.Add(skin);
        }

        foreach (var item in Vehicles)
        {
            dataVehicles.Add(new VehicleData { IdVehicle = item.vehicle.Id });
        }

        // SharesItemData takes arrays, so each list is copied out with ToArray.
        data.Prices = dataPrices.ToArray();
        data.Emojis = dataEmojis.ToArray();
        data.Skins = dataSkins.ToArray();
        data.Coins = dataCoins.ToArray();
        data.Vehicles = dataVehicles.ToArray();




        return data;

    }
}


/// <summary>
/// Container asset for the regular and special bundles, plus the databases needed to turn stored
/// ids back into asset references.
/// </summary>
[Serializable]
[CreateAssetMenu(menuName = "Shares/Database", fileName = "SharesItems Database")]
public class SharesItems : ScriptableObject
{
    [Header("Default")]
    public List<SharesItem> Items;
    [Header("Special")]
    public float timeSecondShowSpecial = 180;
    public List<SharesItem> SpecialItems;


    /// <summary>
    /// The data last passed to either load method, kept as received.
    /// </summary>
    public SharesDatabaseData sharesDatabaseData;


    [Header("Settings")]
    public CurrencyDatabase currencyDatabase;
    public EmojiDatabase emojiDatabase;

    public ItemsDatabasePartBody itemsDatabasePartBody;

    /// <summary>
    /// The first bundle with this id, or null when none matches; a later duplicate id is never
    /// returned.
    /// </summary>
    public SharesItem GetSharesItem(int id)
    {
        return Items.Where(o => o.Id == id).FirstOrDefault();
    }
    /// <summary>
    /// Same as GetSharesItem, but over SpecialItems; after LoadDataServer this list is empty, so it
    /// returns null.
    /// </summary>
    public SharesItem GetSharesSpecialItem(int id)
    {
        return SpecialItems.Where(o => o.Id == id).FirstOrDefault();
    }

    /// <summary>
    /// Passes both lists through GetExtractData into one SharesDatabaseData and saves it as JSON
    /// with JsonUtility, replacing any existing SharesDatabase.json in the streaming assets folder.
    /// </summary>
    [ContextMenu("Extract to file json")]
    public void ExtractData()
    {
        SharesDatabaseData database = new SharesDatabaseData();

        List<SharesItemData> items = new List<SharesItemData>();
        List<SharesItemData> specialItems = new List<SharesItemData>();
        // The display interval is stored next to the bundles so that loading restores it.
        database.TimeSecondShowSpecial = timeSecondShowSpecial;
        foreach (var item in Items)
        {
            items.Add(item.GetExtractData());
        }
        foreach (var item in SpecialItems)
        {
            specialItems.Add(item.GetExtractData());
        }

        database.Shares = items.ToArray();
        database.SharesSpecial = specialItems.ToArray();

        string json = JsonUtility.ToJson(database);

        File.WriteAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "SharesDatabase.json"), json);
        Debug.Log(json);
    }
    /// <summary>
    /// Reads the file written by ExtractData and rebuilds through the server path, so afterwards
    /// every bundle is in Items.
    /// </summary>
    [ContextMenu("LoadFromFile SharesDatabase.json")]
    public void LoadFromFile()
    {
       

        string data = File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "SharesDatabase.json"));

        LoadDataServer(data);
    }

    /// <summary>
    /// Rebuilds from data that is already deserialized and keeps the split: SharesSpecial fills
    /// SpecialItems first, then Shares fills Items. Both lists are cleared first, so a lookup that
    /// throws partway leaves them partly filled.
    /// </summary>
    public void LoadDataClient(SharesDatabaseData data)
    {
        sharesDatabaseData = data;
        timeSecondShowSpecial = sharesDatabaseData.TimeSecondShowSpecial;
        // Clearing removes the earlier in-memory instances from both lists before the rebuild.
        Items.Clear();
        SpecialItems.Clear();

        foreach (var item in sharesDatabaseData.SharesSpecial)
        {
            // Each entry becomes a new in-memory SharesItem named "Shares" plus its id, for
            // example Shares7, with new empty lists that are filled below.
            SharesItem shares = ScriptableObject.CreateInstance<SharesItem>();

            shares.name = "Shares" + item.Id;
            shares.PurchasePrice = new List<CurrencyDefinition>();
            shares.Emojis = new List<Emoji>();
            shares.Skins = new List<Skin>();
            shares.Vehicles = new List<Vehicle>();
            shares.Coins = new List<Coins>();


            shares.Id = item.Id;
            shares.DataEnd = item.DataEnd;
            shares.ProductData = item.InAppData;
            shares.m_dateData = new DateTime();
            shares.Use = item.Use;
            DateTime date = new DateTime();
            // An unparsable or empty DataEnd only logs a message; m_dateData then stays at the
            // default DateTime.
            if (DateTime.TryParseExact(shares.DataEnd, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out date))
            {
                shares.m_dateData = date;
            }
            else
                Debug.Log("No valid parse date: " + shares.DataEnd);



            shares.NamesLocalization = item.NamesLocalization;
            shares.SpecialTitleLocalization = item.SpecialTitleLocalization;
            shares.UrlImage = item.UrlImage;

            // Coins and prices look up ids in currencyDatabase, emojis in emojiDatabase, whose
            // GetEmoji throws for an unknown id, and skin parts and vehicles in
            // itemsDatabasePartBody.
            foreach (var data2 in item.Coins)
            {
                shares.Coins.Add(new Coins
                {
                    coins = currencyDatabase.GetCurrency(data2.Id),
                    count = data2.Count
                });
            }


            foreach (var data2 in item.Prices)
            {
                shares.PurchasePrice.Add(new CurrencyDefinition
                {
                    Currency = currencyDatabase.GetCurrency(data2.Id),
                    Amount = data2.Count,
                    InAppId = data2.IdInApp
                });
            }
            foreach (var data2 in item.Emojis)
            {
                shares.Emojis.Add(new Emoji
                {
                    emoji = emojiDatabase.GetEmoji(data2.Id),
                    count = data2.Count
                });
            }
            foreach (var data2 in item.Skins)
            {
                shares.Skins.Add(new Skin
                {
                    head = itemsDatabasePartBody.GetItemHead(data2.IdHead),
                    body = itemsDatabasePartBody.GetItemBody(data2.IdBody),
                    legs = itemsDatabasePartBody.GetItemLegs(data2.IdLegs)
                });
            }

            foreach (var data2 in item.Vehicles)
            {
                shares.Vehicles.Add(new Vehicle
                {
                    vehicle = itemsDatabasePartBody.GetItemVehicle(data2.IdVehicle)
                });
            }
            SpecialItems.Add(shares);
        }




        // Regular bundles go through the same steps as the special ones above and are added to
        // Items.
        foreach (var item in sharesDatabaseData.Shares)
        {
            SharesItem shares = ScriptableObject.CreateInstance<SharesItem>();

            shares.name = "Shares" + item.Id;
            shares.PurchasePrice = new List<CurrencyDefinition>();
            shares.Emojis = new List<Emoji>();
            shares.Skins = new List<Skin>();
            shares.Vehicles = new List<Vehicle>();
            shares.Coins = new List<Coins>();


            shares.Id = item.Id;
            shares.DataEnd = item.DataEnd;
            shares.m_dateData = new DateTime();
            shares.Use = item.Use;
            DateTime date = new DateTime();
            // Same date rule as in the special loop: a failed parse logs a message and keeps the
            // default DateTime.
            if (DateTime.TryParseExact(shares.DataEnd, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out date))
            {
                shares.m_dateData = date;
            }
            else
                Debug.Log("No valid parse date: " + shares.DataEnd);


            shares.ProductData = item.InAppData;
            shares.NamesLocalization = item.NamesLocalization;
            shares.SpecialTitleLocalization = item.SpecialTitleLocalization;
            shares.UrlImage = item.UrlImage;

            foreach (var data2 in item.Coins)
            {
                shares.Coins.Add(new Coins
                {
                    coins = currencyDatabase.GetCurrency(data2.Id),
                    count = data2.Count
                });
            }


            foreach (var data2 in item.Prices)
            {
                shares.PurchasePrice.Add(new CurrencyDefinition
                {
                    Currency = currencyDatabase.GetCurrency(data2.Id),
                    Amount = data2.Count,
                    InAppId= data2.IdInApp
                });
            }
            foreach (var data2 in item.Emojis)
            {
                shares.Emojis.Add(new Emoji
                {
                    emoji = emojiDatabase.GetEmoji(data2.Id),
                    count = data2.Count
                });
            }
            foreach (var data2 in item.Skins)
            {
                shares.Skins.Add(new Skin
                {
                    head = itemsDatabasePartBody.GetItemHead(data2.IdHead),
                    body = itemsDatabasePartBody.GetItemBody(data2.IdBody),
                    legs = itemsDatabasePartBody.GetItemLegs(data2.IdLegs)
                });
            }

            foreach (var data2 in item.Vehicles)
            {
                shares.Vehicles.Add(new Vehicle
                {
                    vehicle = itemsDatabasePartBody.GetItemVehicle(data2.IdVehicle)
                });
            }
            Items.Add(shares);
        }
    }

    /// <summary>
    /// Parses the JSON text with JsonUtility and rebuilds as LoadDataClient does, but reads Shares
    /// and then SharesSpecial as one sequence and puts every entry into Items, so SpecialItems
    /// stays empty. With regular ids 1 and 2 and special id 9, Items ends up as 1, 2, 9.
    /// </summary>
    public void LoadDataServer(string data)
    {
        sharesDatabaseData = JsonUtility.FromJson<SharesDatabaseData>(data);
        timeSecondShowSpecial = sharesDatabaseData.TimeSecondShowSpecial;
        Items.Clear();
        SpecialItems.Clear();

        // Concat keeps the order, so all regular entries come before the special ones.
        foreach (var item in sharesDatabaseData.Shares.Concat(sharesDatabaseData.SharesSpecial))
        {
            SharesItem shares = ScriptableObject.CreateInstance<SharesItem>();

            shares.name = "Shares" + item.Id;
            shares.PurchasePrice = new List<CurrencyDefinition>();
            shares.Emojis = new List<Emoji>();
            shares.Skins = new List<Skin>();
            shares.Vehicles = new List<Vehicle>();
            shares.Coins = new List<Coins>();

            shares.Id = item.Id;
            shares.DataEnd = item.DataEnd;
            shares.m_dateData = new DateTime();
            shares.Use = item.Use;
            shares.ProductData = item.InAppData;
            DateTime date = new DateTime();
            if (DateTime.TryParseExact(shares.DataEnd, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out date))
            {
                shares.m_dateData = date;
            }
            else
                Debug.Log("No valid parse date: " + shares.DataEnd);



            shares.NamesLocalization = item.NamesLocalization;
            shares.SpecialTitleLocalization = item.SpecialTitleLocalization;
            shares.UrlImage = item.UrlImage;

            foreach (var data2 in item.Coins)
            {
                shares.Coins.Add(new Coins
                {
                    coins = currencyDatabase.GetCurrency(data2.Id),
                    count = data2.Count
                });
            }


            foreach (var data2 in item.Prices)
            {
                shares.PurchasePrice.Add(new CurrencyDefinition
                {
                    Currency = currencyDatabase.GetCurrency(data2.Id),
                    Amount = data2.Count,
                    InAppId = data2.IdInApp
                });
            }
            foreach (var data2 in item.Emojis)
            {
                shares.Emojis.Add(new Emoji
                {
                    emoji = emojiDatabase.GetEmoji(data2.Id),
                    count = data2.Count
                });
            }
            foreach (var data2 in item.Skins)
            {
                shares.Skins.Add(new Skin
                {
                    head = itemsDatabasePartBody.GetItemHead(data2.IdHead),
                    body = itemsDatabasePartBody.GetItemBody(data2.IdBody),
                    legs = itemsDatabasePartBody.GetItemLegs(data2.IdLegs)
                });
            }

            foreach (var data2 in item.Vehicles)
            {
                shares.Vehicles.Add(new Vehicle
                {
                    vehicle = itemsDatabasePartBody.GetItemVehicle(data2.IdVehicle)
                });
            }

            // Special entries are added here as well, so GetSharesItem can find them by id.
            Items.Add(shares);

         }
    }
}
