/*
 * Defines equipment assets for character customization and a database that indexes them by id.
 * ItemBodyPart holds the store and display data shared by every equipment kind. The head, legs and
 * vehicle subclasses set their EquipmentType in the constructor and add their own fields, such as
 * sounds and animation indices. ItemsDatabasePartBody keeps one authored list per kind and copies
 * each list into an id-keyed dictionary when Unity enables the asset. Its GetItem methods search
 * the lists rather than those dictionaries. A coroutine walks the head list and sends one row per
 * item to CloudConnectorCore, pausing between rows.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using TMPro;
using UnityEngine;

#region ItemBodyPart

[System.Serializable]
public abstract class ItemBodyPart : ScriptableObject, IStoreItem
{
    [UniqueIdentifier]
    public int uniqueId;

    /// <summary>
    /// Hidden from the Inspector, so it keeps uint.MaxValue unless code sets it.
    /// </summary>
    [HideInInspector] [SerializeField] private uint _value = uint.MaxValue;

    /// <summary>
    /// Every body part defaults to the Equipment resource type.
    /// </summary>
    [SerializeField]
    [HideInInspector] private GameResourceTypes _gameResourceType = GameResourceTypes.Equipment;

    /// <summary>
    /// Body is only the base default; the head, legs and vehicle constructors replace it.
    /// </summary>
    [HideInInspector] [SerializeField] private EquipmentTypes _equipmentType = EquipmentTypes.Body;

    [Header("Store Settings")]
    [SerializeField]
    private string _inAppId;

    [SerializeField]
    private string _name;
    
    [SerializeField]
    [PreviewTexture(100)]
    private string _image;

    [Header("Data Item Settings")]
    [SerializeField]
    private string _prefabs;

    [HideInInspector]
    [SerializeField] private CurrencyDefinition[] _purchasePrice;
	
	[SerializeField]
	private float _speedMultiplier;
	
	/// <summary>
	/// Only the first sprite of this asset is read, by TextTagName.
	/// </summary>
	[SerializeField]
	private TMP_SpriteAsset _textTagAsset;
    public Texture2D icon;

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


    public string Prefabs
    {
        get { return _prefabs; }
        set { _prefabs = value; }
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
        get { return _gameResourceType; }
        set { _gameResourceType = value; }
    }

    public EquipmentTypes EquipmentType
    {
        get { return _equipmentType; }
        set { _equipmentType = value; }
    }

	public float SpeedMultiplier
	{
		get
		{
			return _speedMultiplier;
		}
		set
		{
			_speedMultiplier = value;
		}
	}

	/// <summary>
	/// Gives the name of the first sprite entry, or the fixed tag IcoEmojiNone when no asset is
	/// assigned; an assigned asset needs at least one sprite entry for index 0 to exist.
	/// </summary>
	public string TextTagName => _textTagAsset != null ? _textTagAsset.spriteInfoList[0].name : "IcoEmojiNone";
}
#endregion

#region PartHead

[CreateAssetMenu(menuName = "Customization/ItemHead", fileName = "Head Data")]
public class ItemBodyPartHead : ItemBodyPart
{
    /// <summary>
    /// Replaces the Body default so head assets carry the Head type.
    /// </summary>
    public ItemBodyPartHead()
    {
        EquipmentType = EquipmentTypes.Head;
    }
}
#endregion
#region PartLegs

[CreateAssetMenu(menuName = "Customization/ItemLegs",
    fileName = "Legs Data")]
public class ItemBodyPartLegs : ItemBodyPart
{
    public Sounds Sfx = Sounds.walk;

    public ItemBodyPartLegs()
    {
        EquipmentType = EquipmentTypes.Legs;
    }
}
#endregion

#region Vehicle

[CreateAssetMenu(menuName = "Customization/ItemVehicle",
    fileName = "Vehicle Data")]
public class ItemBodyPartVehicle : ItemBodyPart
{
    public int IndexAnimationIdle;
    public int IndexAnimationWalk;
    public Sounds Sfx = Sounds.walk;

    public ItemBodyPartVehicle()
    {
        // Vehicles are tagged as Hover equipment.
        EquipmentType = EquipmentTypes.Hover;
    }
}
#endregion

#region ItemDatabase

[System.Serializable]
[CreateAssetMenu(menuName = "Customization/ItemsDatabase", fileName = "ItemsDatabase Data")]
public class ItemsDatabasePartBody : ScriptableObject
{
    /// <summary>
    /// Authored lists; OnEnable copies each into the matching dictionary below.
    /// </summary>
    public List<ItemBodyPartHead> itemsHead;
    public List<ItemBodyPartBody> itemsBody;
    public List<ItemBodyPartLegs> itemsLegs;

    public List<ItemBodyPartVehicle> itemsVehicle;
    /// <summary>
    /// Each dictionary is filled only in OnEnable, so it is empty until Unity has enabled the
    /// asset.
    /// </summary>
    public Dictionary<int, ItemBodyPartHead> ItemsHead
    {
        get
        {
            return _itemsHead;
        }
    }

    public Dictionary<int, ItemBodyPartBody> ItemsBody
    {
        get
        {
            return _itemsBody;
        }
    }

    public Dictionary<int, ItemBodyPartLegs> ItemsLegs
    {
        get
        {
            return _itemsLegs;
        }
    }

    public Dictionary<int, ItemBodyPartVehicle> ItemsVehicle
    {
        get
        {
            return _itemsVehicle;
        }
    }

    private readonly Dictionary<int, ItemBodyPartHead> _itemsHead = new Dictionary<int, ItemBodyPartHead>();
    private readonly Dictionary<int, ItemBodyPartBody> _itemsBody = new Dictionary<int, ItemBodyPartBody>();
    private readonly Dictionary<int, ItemBodyPartLegs> _itemsLegs = new Dictionary<int, ItemBodyPartLegs>();
    private readonly Dictionary<int, ItemBodyPartVehicle> _itemsVehicle = new Dictionary<int, ItemBodyPartVehicle>();

    /// <summary>
    /// Searches the list rather than the dictionary, so it works before OnEnable; FirstOrDefault
    /// returns null when no head has the id, and the other GetItem methods follow the same rule.
    /// </summary>
    public ItemBodyPartHead GetItemHead(int id)
    {


        return itemsHead.FirstOrDefault(o => o.uniqueId == id);
    }

    public ItemBodyPartBody GetItemBody(int id)
    {

        return itemsBody.FirstOrDefault(o => o.uniqueId == id);
    }

    public ItemBodyPartLegs GetItemLegs(int id)
    {

        return itemsLegs.FirstOrDefault(o => o.uniqueId == id);
    }

    public ItemBodyPartVehicle GetItemVehicle(int id)
    {

        return itemsVehicle.FirstOrDefault(o => o.uniqueId == id);
    }


    
    #region BulkUploader
    [ContextMenu("Extract to google doc")]
    public void ExtractData()
    {
    }

    private System.Collections.IEnumerator ProcessUpload()
    {
        foreach (var item in itemsHead)
        {


            // Keeps only the last path segment of Image: an image of "a/b/c" gives "c" and the
            // file name "c.png", and an image with no slash is used whole.
            var bits = item.Image.Split('/');
            var fileName = bits[bits.Length - 1] + ".png";
			string url = string.Format("=image(\"https://cdn.example/art/elements/images_items_id/Head/{0}.png\")", bits[bits.Length - 1]);
            Debug.LogWarning(url);
            var fields = new Dictionary<string, string>();

            fields.Add("id", item.Id.ToString());
            fields.Add("image", url);
            fields.Add("name", item.Name);
            
            fields.Add("file", fileName);

            CloudConnectorCore.CreateObject(fields, "Head", false);
            // Two seconds between rows, so N heads take about 2N seconds.
            yield return new WaitForSeconds(2.0f);
        }

    }
    #endregion

    #region OnEnable
    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so ids must be unique within each
    /// list; a null entry in a list throws as well.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < itemsHead.Count; i++)
        {
            _itemsHead.Add(itemsHead[i].Id, itemsHead[i]);
        }

        for (int i = 0; i < itemsBody.Count; i++)
        {
            _itemsBody.Add(itemsBody[i].Id, itemsBody[i]);
        }

        for (int i = 0; i < itemsLegs.Count; i++)
        {
            _itemsLegs.Add(itemsLegs[i].Id, itemsLegs[i]);
        }

        for (int i = 0; i < itemsVehicle.Count; i++)
        {
            _itemsVehicle.Add(itemsVehicle[i].Id, itemsVehicle[i]);
        }
    }
    #endregion

}
#endregion
