/*
 * Keeps a player's ids, equipment choices and links to the master-server profile and account
 * objects, and owns the player's Inventory. The equipment setters always update the local field,
 * and also write into the online profile's equipment dictionary when a profile is attached, so
 * values set before attachment stay local. The constructor sets services before creating the
 * Inventory, because the Inventory reads them back through this profile.
 */
using Barebones.MasterServer;
using UnityEngine;

namespace Game
{
    public partial class PlayerProfile : IPlayerProfile
    {
        private int _playerPermanentId;
        private int _equipmentHeadId;
        private int _equipmentBodyId;
        private int _equipmentLegsId;
        private int _equipmentVechiclesId;
        private bool _tutrorialEnd;
        private IInventory _inventory;
        private IServices _services;
        private ObservableServerProfile _profileMsf;
        private UnetMsfPlayer _playerMsf;
        private string _idUserMsf;
        /// <summary>
        /// Reports a connection only when both the profile and the account are attached; Facebook
        /// is true when any account property has the value "facebook", and every other network
        /// reports false.
        /// </summary>
        bool IPlayerProfile.IsSocialConnect(SocialNames socialName)
        {
            if (_profileMsf != null && _playerMsf != null)
            {
                switch (socialName)
                {
                    case SocialNames.Facebook:
                        if (_playerMsf.AccountInfo.Properties.ContainsValue("facebook"))
                        {
                            return true;
                        }

                        break;
                    default:
                        return false;
                }
            }
            return false;
        }

        bool IPlayerProfile.TutrorialEnd
        {
            get => _tutrorialEnd;
            set => _tutrorialEnd = value;
        }

        public PlayerProfile(int playerPermanentId, IServices services)
        {
            _playerPermanentId = playerPermanentId;
            _services = services;
            // _services must be assigned first, because Inventory's constructor fetches the
            // currency manager through this profile.
            _inventory = new Inventory(this);
        }

        IServices IPlayerProfile.Services => _services;

        IInventory IPlayerProfile.Inventory => _inventory;

        int IPlayerProfile.PlayerPermanentId { get => _playerPermanentId; }
        /// <summary>
        /// Each of the four equipment setters writes to its own fixed key in the same EquipmentData
        /// dictionary.
        /// </summary>
        int IPlayerProfile.EquipmentHeadId
        {
            get => _equipmentHeadId;
            set
            {
                _equipmentHeadId = value;

                if (_profileMsf != null)
                {
                    _profileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.EquipmentData).SetValue(0, value); // set head
                }
            }
        }
        int IPlayerProfile.EquipmentBodyId
        {
            get => _equipmentBodyId;
            set
            {
                _equipmentBodyId = value;
                if (_profileMsf != null)
                {
                    _profileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.EquipmentData).SetValue(1, value); // set body
                }
            }
        }
        int IPlayerProfile.EquipmentLegsId
        {
            get => _equipmentLegsId;
            set
            {
                _equipmentLegsId = value;
                if (_profileMsf != null)
                {
                    _profileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.EquipmentData).SetValue(2, value); // set legs
                }
            }
        }
        int IPlayerProfile.EquipmentVechiclesId
        {
            get => _equipmentVechiclesId;
            set
            {
                _equipmentVechiclesId = value;
                if (_profileMsf != null)
                {
                    _profileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.EquipmentData).SetValue(3, value); // set vechicles
                }
            }
        }

        ObservableServerProfile IPlayerProfile.ProfileMsf { get => _profileMsf; set => _profileMsf = value; }

        UnetMsfPlayer IPlayerProfile.UserMsf { get => _playerMsf; set => _playerMsf = value; }
        string IPlayerProfile.IdUserMsf { get => _idUserMsf; set => _idUserMsf = value; }
    }
}
