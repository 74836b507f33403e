/*
 * Implements the player, character and network-object interfaces without any networking or
 * movement. Getters return private fields that are never assigned apart from the name and the
 * moving flag, and most methods do nothing. Code that needs an IPlayer or ICharacter can therefore
 * run without a spawned network object.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Game.Testing
{
    public class PlayerStub : IPlayer, ICharacter, INetworkObject
    {
        private string _id;
        private string _name;
        private CurrencyDefinition[] _currencyDefinition;
        private int _money;
        private ICharacterView _characterView;
        private Transform _playerTransform;
        private bool _isMoving;
        private uint _netId;
        /// <summary>
        /// Starts as true, so a new instance allows movement until EnableMoving is set to false.
        /// </summary>
        private bool _enableMoving = true;

        bool ICharacter.EnableMoving
        {
            get => _enableMoving;
            set => _enableMoving = value;
        }

        private List<GameResource> _playerResources;
        private NetworkObjectTypes _getNetworkObjectType;

        /// <summary>
        /// Never assigned, so this always reports the enum's default value.
        /// </summary>
        NetworkObjectTypes INetworkObject.GetNetworkObjectType
        {
            get => _getNetworkObjectType;
        }

        private float _speed;

        void INetworkObject.Init(IServices services)
        {
        }

        /// <summary>
        /// No setter and no initializer, so this is always the zero vector.
        /// </summary>
        Vector3 ICharacter.TargetPosition { get; }

        string IPlayer.Id
        {
            get => _id;
        }

        string ICharacter.Name
        {
            get => _name;
        }

        private IEffectsController _effectsController;
        void ICharacter.TeleportTo( Vector2 target)
        {
        }

        /// <summary>
        /// SetName is the only member that changes what Name returns.
        /// </summary>
        void ICharacter.SetName(string name)
        {
            _name = name;
        }

        ICharacterView ICharacter.CharacterView
        {
            get => _characterView;
        }

        Transform ICharacter.CharacterTransform
        {
            get => _playerTransform;
        }

        bool ICharacter.isMoving
        {
            get => _isMoving;
        }

        uint ICharacter.NetId
        {
            get => _netId;
        }

        void ICharacter.MoveTo(Vector2 target)
        {
        }

        private NetworkBehaviour _getNetworkBehaviour;

        NetworkBehaviour INetworkObject.GetNetworkBehaviour
        {
            get => _getNetworkBehaviour;
        }

        /// <summary>
        /// Always returns 0 and stores nothing, so RemoveSpeedMod has no mod to remove and speed
        /// never changes.
        /// </summary>
        int ICharacter.AddSpeedMod(float speed)
        {
            return 0;
        }

        void ICharacter.RemoveSpeedMod(int id)
        {
        }

        public float Speed { get; set; }

        void ICharacter.ChangeEquipmentSpeedMod(EquipmentTypes equipmentType, float speed)
        {
        }

        private float _speed1;
        private float _velocity;
        private float _duration;

        float ICharacter.Velocity => _velocity;

        float ICharacter.Duration => _duration;

        /// <summary>
        /// Fixed at 0 for every instance.
        /// </summary>
        int INetworkObject.ConnectionToClientId => 0;
    }
}
