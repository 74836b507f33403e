using System;

/// <summary>
/// JSON form of the shares catalogue (StreamingAssets/SharesDatabase.json): regular and special
/// offers with their items as ids, read and written by SharesItems with JsonUtility.
/// </summary>
[Serializable]
public class SharesDatabaseData
{
    public SharesItemData[] Shares;
    public SharesItemData[] SharesSpecial;
    public float TimeSecondShowSpecial;
}

/// <summary>
/// JSON twin of one SharesItem: asset references are replaced by ids.
/// </summary>
[Serializable]
public class SharesItemData
{
    public int Id;
    public string DataEnd;
    public NameData[] NamesLocalization;
    public NameData[] SpecialTitleLocalization;
    public string UrlImage;
    public bool Use;
    public PurchaserIAP.ProductData InAppData;
    public PriceData[] Prices;
    public EmojiData[] Emojis;
    public SkinData[] Skins;
    public CoinsData[] Coins;
    public VehicleData[] Vehicles;
}

/// <summary>
/// A title in one language.
/// </summary>
[Serializable]
public class NameData
{
    public string Language;
    public string Title;
}

/// <summary>
/// A price: currency id and amount, or the in-app product id.
/// </summary>
[Serializable]
public class PriceData
{
    public int Id;
    public int Count;
    public string IdInApp;
}

[Serializable]
public class EmojiData
{
    public int Id;
    public int Count;
}

[Serializable]
public class CoinsData
{
    public int Id;
    public int Count;
}

/// <summary>
/// Equipment part ids of one skin; a part left out stays 0.
/// </summary>
[Serializable]
public class SkinData
{
    public int IdHead;
    public int IdBody;
    public int IdLegs;
}

[Serializable]
public class VehicleData
{
    public int IdVehicle;
}
