/*
 * Holds the shared state of a networked character: a display name, a target position, and a speed
 * built from a base value plus two groups of additive modifiers. Timed modifiers are added and
 * removed by the id AddSpeedMod hands out, while equipment modifiers keep one value per equipment
 * type and are re-summed on every change. MoveTo records the new target together with the distance
 * to it and the time since the previous call, and TeleportTo moves the transform at once. Init
 * caches the transform, and MoveTo returns early until it has run.
 */
using System.Collections;
using System.Linq;
using Mirror;
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public abstract class Character : NetworkObject,ICharacter
    {
        IDepthOrderCtrl _depthCtrl;
        protected string _name;
        protected Vector3 _targetPosition;
        protected bool _isMoving;
        protected ICharacterView _characterView;
        private float _speed = 1;
        /// <summary>
        /// Timed speed modifiers keyed by the id AddSpeedMod returns; _speedModSum is kept equal to
        /// the sum of these values.
        /// </summary>
        private Dictionary<int, float> _speedMods;
        private int _speedModId;
        
        private Dictionary<EquipmentTypes, float> _equipmentSpeedMod;
        private float _equipmentSpeedSum;
        private float _speedModSum;
        protected Transform _characterTransform; 
        protected bool _enableMoving = true;
        bool ICharacter.EnableMoving { get => _enableMoving; set => _enableMoving = value; }
        Vector3 ICharacter.TargetPosition => _targetPosition;
        private float _velocity;
        private float _duration;
        private float _lastMoveTime;
        private const float StartMovementShift = 0.5f;
        
        protected Character(NetworkObjectTypes networkObjectType) : base(networkObjectType)
        {
            _speedMods = new Dictionary<int, float>();
            
            _equipmentSpeedMod = new Dictionary<EquipmentTypes, float>();
            // Seeds one zero entry per enum value by casting each index from 0 to count-1, so
            // ChangeEquipmentSpeedMod can assign those keys directly.
            for (int i = 0; i < System.Enum.GetValues(typeof(EquipmentTypes)).Length; i++)
            {
                _equipmentSpeedMod.Add((EquipmentTypes)i,0);
            }
        }

        public override void Init(IServices services)
        {
            base.Init(services);
            _characterTransform = transform;
        }

        string ICharacter.Name => _name;

        public float Speed
        {
            // Additive total clamped to be non-negative: base 1, equipment -0.3 and a mod of -1
            // give -0.3, which is returned as 0.
            get => Mathf.Clamp(_speed + _equipmentSpeedSum + _speedModSum, 0, float.MaxValue);
            set => _speed = value;
        }

        public void SetName(string name)
        {
            this._name = name;
            _characterView?.SetName(_name);
        }

        ICharacterView ICharacter.CharacterView => _characterView;

        public Transform CharacterTransform => _characterTransform;

        bool ICharacter.isMoving => _isMoving;

        uint ICharacter.NetId => netId;

        int ICharacter.AddSpeedMod(float speed)
        {
            // Ids start at 1 and only increase, so an id that was removed is never handed out
            // again.
            _speedModId++;
            _speedMods.Add(_speedModId,speed);
            _speedModSum += speed;
            return _speedModId;
        }

        void ICharacter.RemoveSpeedMod(int id)
        {
            // Unknown or already removed ids are ignored, so removing the same id twice does not
            // subtract twice.
            if (_speedMods.ContainsKey(id))
            {
                _speedModSum -= _speedMods[id];
                _speedMods.Remove(id);
            }
        }

        void ICharacter.ChangeEquipmentSpeedMod(EquipmentTypes equipmentType, float speed)
        {
            // Setting a type replaces its previous value instead of stacking, and the total is
            // recomputed over all types.
            _equipmentSpeedMod[equipmentType] = speed;
            _equipmentSpeedSum = _equipmentSpeedMod.Values.Sum();
        }

        void ICharacter.MoveTo(Vector2 target)
        {
            if (_characterTransform == null)
            {
                return;
            }
            // _duration is the time since the previous MoveTo; _velocity holds the straight
            // distance to the new target, e.g. from (0,0) to (3,4) it is 5.
            _duration = Time.time - _lastMoveTime;
            _lastMoveTime = Time.time;
            _velocity = Vector2.Distance(_characterTransform.position, target);
            _targetPosition = target;
        }
        
        void ICharacter.TeleportTo(Vector2 target)
        {
            Debug.Log("TeleportTo");
            // The target is set as well so the stored target matches the teleported position.
            _targetPosition = target;
            if (_characterTransform != null)
            {
                _characterTransform.position = target;
            }
        }

        protected IEnumerator WaitForNetPosition()
        {
            float startDist = (_characterTransform.position - _targetPosition).magnitude;
            
            float currDist = startDist;
            WaitForSeconds delaySec = new WaitForSeconds(1);
            // Checks once per second until the distance to the target has changed by at least
            // StartMovementShift from its starting value, then snaps onto the target.
            while (Mathf.Abs(currDist - startDist) < StartMovementShift)
            {
                yield return delaySec;
                currDist = (_characterTransform.position - _targetPosition).magnitude;
            }
            _characterTransform.position = _targetPosition;
            yield return null;
        }

        float ICharacter.Velocity => _velocity;

        float ICharacter.Duration => _duration;

        private void MirrorProcessed()
        { }
    }
}
