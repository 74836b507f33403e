/*
 * Defines a creatable Unity asset for customization items whose equipment type is preset to Body.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Customization/Item Body", fileName = "Body Data")]
public class ItemBodyPartBody : ItemBodyPart
{
    public ItemBodyPartBody()
    {
        EquipmentType = Game.EquipmentTypes.Body;
    }
}
