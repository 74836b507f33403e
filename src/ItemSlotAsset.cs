/*
 * Defines two store item assets, a slot and a slot-machine spin, with the same fields: id, value,
 * resource type, in-app id, name, image path, a unit price, a pack price and a pack size. Each
 * implements IStoreItem through properties that read and write the serialized fields directly,
 * with no checks or derived values.
 */
using System;
using Game;
using UnityEngine;

#region ItemSlot

[Serializable]
[CreateAssetMenu(menuName = "Store/ItemSlot",
    fileName = "ItemSlot Data")]
public class ItemSlot : ScriptableObject, IStoreItem
{
    [UniqueIdentifier]
    public int uniqueId;
    /// <summary>
    /// Stays uint.MaxValue until set in the asset or by code.
    /// </summary>
    [SerializeField] private uint _value = uint.MaxValue;

    /// <summary>
    /// None by default, where body parts default to Equipment.
    /// </summary>
    [SerializeField] private GameResourceTypes _gameResourceType = GameResourceTypes.None;

    [Header("Store Settings")]
    [SerializeField]
    private string _inAppId;

    [SerializeField]
    private string _name;
    
    [PreviewTexture(100)]
    [SerializeField]
    private string _image;

    /// <summary>
    /// Price of a single unit.
    /// </summary>
    [SerializeField]
    private CurrencyDefinition[] _purchasePrice;

    /// <summary>
    /// The pack price is stored on its own; nothing here derives it from the unit price and
    /// CountInPack.
    /// </summary>
    [Header("Stack Settings")]
    [SerializeField]
    private CurrencyDefinition[] _purchasePricePack;

    /// <summary>
    /// Number of units in one pack; 0 until set.
    /// </summary>
    [SerializeField]
    private uint _countInPack;
    public int Id
    {
        get { return uniqueId; }
    }

    public string InAppId
    {
        get { return _inAppId; }
        set { _inAppId = value; }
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
        get { return _purchasePrice; }
        set { _purchasePrice = value; }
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

    public CurrencyDefinition[] PurchasePricePack
    {
        get
        {
            return _purchasePricePack;
        }
        set
        {
            _purchasePricePack = value;
        }
    }

    public uint CountInPack
    {
        get
        {
            return _countInPack;
        }
        set
        {
            _countInPack = value;
        }
    }
}
#endregion

#region ItemSpinSlotMachine

/// <summary>
/// Same fields as ItemSlot but a separate type with its own menu entry, so a change to one class
/// does not carry over to the other.
/// </summary>
[Serializable]
[CreateAssetMenu(menuName = "Store/ItemSpinSlotMachine",
    fileName = "ItemSpinSlotMachine Data")]
public class ItemSpinSlotMachine : ScriptableObject, IStoreItem
{
    [UniqueIdentifier]
    public int uniqueId;
    /// <summary>
    /// Stays uint.MaxValue until set.
    /// </summary>
    [SerializeField] private uint _value = uint.MaxValue;

    /// <summary>
    /// None by default, as in ItemSlot.
    /// </summary>
    [SerializeField] private GameResourceTypes _gameResourceType = GameResourceTypes.None;

    [Header("Store Settings")]
    [SerializeField]
    private string _inAppId;

    [SerializeField]
    private string _name;
    
    [SerializeField]
    [PreviewTexture(100)]
    private string _image;

    [SerializeField]
    private CurrencyDefinition[] _purchasePrice;

    /// <summary>
    /// Pack price and pack size, independent of the unit price above.
    /// </summary>
    [SerializeField]
    [Header("Stack Settings")]
    private CurrencyDefinition[] _purchasePricePack;

    [SerializeField]
    private uint _countInPack;
    public int Id
    {
        get { return uniqueId; }
    }

    public string InAppId
    {
        get { return _inAppId; }
        set { _inAppId = value; }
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
        get { return _purchasePrice; }
        set { _purchasePrice = value; }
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

    public CurrencyDefinition[] PurchasePricePack
    {
        get
        {
            return _purchasePricePack;
        }
        set
        {
            _purchasePricePack = value;
        }
    }

    public uint CountInPack
    {
        get
        {
            return _countInPack;
        }
        set
        {
            _countInPack = value;
        }
    }
}
#endregion
