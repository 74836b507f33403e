/*
 * Asset, created from the Customization/Editor menu, holding an entry price and, for head, body,
 * legs and vehicle, a list of items with a flag per slot that locks selection.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Customization/Editor", fileName = "Editor Data")]
public class CharacterCustomizationDetails : ScriptableObject
{
    public CurrencyDefinition[] EntryPrice;

    public bool                        lockSelectHead;
    public System.Collections.Generic.List<ItemBodyPartHead>     itemsHead;
    public bool                        lockSelectBody;
    public System.Collections.Generic.List<ItemBodyPartBody>     itemsBody;
    public bool                        lockSelectLegs;
    public System.Collections.Generic.List<ItemBodyPartLegs>     itemsLegs;

    public bool                             lockSelectVehicle;
    public System.Collections.Generic.List<ItemBodyPartVehicle>  itemsVehicle;
    
    
    private void OnEnable()
    {
        
    }
    
    /// <summary>
    /// The key is ignored; only the data is written to the log as JSON.
    /// </summary>
    public void Serialize(object key, object data)
    {
        Debug.Log(JsonUtility.ToJson(data));
    }
}
