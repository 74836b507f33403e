using UnityEngine;

namespace Game
{
    /// <summary>
    /// One bot: name, the items it may wear (one of each list is picked at random) and its
    /// optional parts. A part whose settings asset is left empty is not created.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Bots/BotSettings", fileName = "BotSettings_")]
    public class BotSettings : ScriptableObject
    {
        [UniqueIdentifier]
        public int uniqueId;
        public int UniqueId => uniqueId;

        public string DefinedName;
        public ItemBodyPartHead[] HeadItem;
        public ItemBodyPartBody[] BodyItem;
        public ItemBodyPartLegs[] LegsItem;
        public ItemBodyPartVehicle[] VehicleItem;

        public BotViewSettings ViewSettings;
        public BotMovementSettings MovementSettings;
        public BotDamageSettings DamageSettings;
        public BotSendSmileSettings SendSmileSettings;

        public bool OverrideCastReceiverOffsetAndSize;
        public Vector2 CastReceiverOffset;
        public Vector2 CastReceiverSize;
    }
}
