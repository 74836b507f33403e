/*
 * A player profile with a permanent id, settable equipment ids, a tutorial flag, a social
 * connection check, master server profile and user objects from Barebones.MasterServer, an
 * inventory and the shared services. SocialNames has one member, Facebook.
 */
using Barebones.MasterServer;

namespace Game
{
    public enum SocialNames
    {
        Facebook
    }
    public interface IPlayerProfile
    {
        int PlayerPermanentId { get; }
        int EquipmentHeadId { get; set; }
        int EquipmentBodyId { get; set; }
        int EquipmentLegsId { get; set; }
        int EquipmentVechiclesId { get; set; }
        bool TutrorialEnd { get; set; }
        bool IsSocialConnect(SocialNames socialNames);
        /// <summary>
        /// ProfileMsf, UserMsf and IdUserMsf are all settable, so the profile is linked to the
        /// master server from outside.
        /// </summary>
        ObservableServerProfile ProfileMsf { get; set; }
        UnetMsfPlayer UserMsf { get; set; }
        string IdUserMsf { get; set; }
        IInventory Inventory { get; }
        IServices Services { get; }
    }
}
