/*
 * Server-side handling of effects. ProcessEffect turns an emoji's effect into a timed Effect, runs
 * a server-side action if its type has one, sends a start message and keeps the effect. A
 * coroutine started in Init checks once a second for expired effects, sends an end message for
 * each and drops them. Init must run before ProcessEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class EffectsManager : MonoBehaviour, IEffectsManager, IInitalizable
    {
        #region Unity editor methods

        [SerializeField] private EffectsCollection _effectsCollection;
        [SerializeField] private LayerMask _levelLayer; 

        #endregion

        private const float UpdateDelay = 1f;
        
        private IServices _services;
        private IBotsManager _botsManager;
        private IServerTransmitter _serverTransmitter;
        
        private List<IEffect> _effects;
        private Dictionary<INetworkObject, List<IEffect>> _effectsOwners;
        /// <summary>
        /// Effect types that need server work besides the message; other types only get the
        /// message.
        /// </summary>
        private Dictionary<EffectTypes, Action<INetworkObject, INetworkObject, EffectDescription>> _serverEffects;
        private Dictionary<int, EffectTypes> _effectIdTypes;

        void IInitalizable.Init(IServices services)
        {
            _services = services;
            _botsManager = _services.GetService<IBotsManager>();
            _serverTransmitter = _services.GetService<IServerTransmitter>();
            
            _effects = new List<IEffect>();
            _effectsOwners = new Dictionary<INetworkObject, List<IEffect>>();

            _serverEffects = new Dictionary<EffectTypes, Action<INetworkObject, INetworkObject, EffectDescription>>
            {
                {EffectTypes.Push, PushFx},
                {EffectTypes.Teleport, TeleportFx}
            };

            _effectIdTypes = new Dictionary<int, EffectTypes>();
            // Every collection entry is indexed by Id; a duplicate Id throws ArgumentException
            // from Add.
            var count = _effectsCollection.Effects.Count;
            for (var i = 0; i < count; i++)
            {
                _effectIdTypes.Add(_effectsCollection.Effects[i].Id, _effectsCollection.Effects[i].EffectType);
            }
            
            StartCoroutine(UpdateEffects());
        }

        void IEffectsManager.ProcessEffect(INetworkObject receiver, INetworkObject sender, EmojiItem emoji)
        {
            IEffect effect = new Effect(emoji.Effect.Id, emoji.Effect.Duration, receiver.GetNetworkBehaviour.netId, sender.GetNetworkBehaviour.netId);
            if (CanAddEffect(receiver, effect))
            {
                // An effect id missing from the collection throws KeyNotFoundException here.
                if (_serverEffects.ContainsKey(_effectIdTypes[emoji.Effect.Id]))
                {
                    _serverEffects[_effectIdTypes[emoji.Effect.Id]](receiver, sender, emoji.Effect);
                }
                // The last argument 0 marks an effect starting; the expiry loop sends 1 for the
                // same owner, sender and id.
                _serverTransmitter.SendEffect(receiver.GetNetworkBehaviour.netId, sender.GetNetworkBehaviour.netId, effect.Id, 0);
                _effects.Add(effect);
            }
            else
            {
                Debug.LogError($"Can`t add effect::{effect.Id}::to object::{receiver.GetNetworkBehaviour.netId}");
            }
        }

        private bool CanAddEffect(INetworkObject receiver, IEffect effect)
        {
            return receiver != null;
        }

        private IEnumerator UpdateEffects()
        {
            var delay = new WaitForSeconds(UpdateDelay);
            while (true)
            {
                yield return delay;
                
                var count = _effects.Count;
                // Expired effects are gathered first and removed after the loop, so the list is
                // not changed while being indexed.
                var expiredEffects = new List<IEffect>();
                
                for (var i = 0; i < count; i++)
                {
                    if (_effects[i].IsExpierd)
                    {
                        _serverTransmitter.SendEffect(_effects[i].Owner, _effects[i].Sender, _effects[i].Id, 1);
                        expiredEffects.Add(_effects[i]);
                    }
                }

                for (var i = 0; i < expiredEffects.Count; i++)
                {
                    _effects.Remove(expiredEffects[i]);
                }
            }
        }
        
        
        private void PushFx(INetworkObject receiver, INetworkObject sender, EffectDescription effect)
        {
            RaycastHit2D hit;
            // Only bots are pushed, and both sides must be characters; otherwise the push does
            // nothing.
            if(!_botsManager.IsBot(receiver)) return;
            if(!(receiver is ICharacter characterReceiver)) return;
            if(!(sender is ICharacter senderCharacter)) return;

            var dir = (characterReceiver.CharacterTransform.position - senderCharacter.CharacterTransform.position).normalized;
            // Keeps the push in the XY plane.
            dir = new Vector3(dir.x, dir.y, 0);
            var power = effect.PushPower;
            // Captured by the callback so it can kill its own tween; it stays null until
            // DOVirtual.Float returns.
            Tweener pushTween = null;

            // The tween only serves as a timer for Duration seconds; its value is ignored, and
            // each update moves the receiver by PushPower times the frame time, so power 4 over
            // 0.5 seconds pushes about 2 units.
            pushTween = DOVirtual.Float(1f, 0f, effect.Duration, value =>
            {
                var translation = (Vector2) (dir * power * Time.deltaTime);
                var sourcePosition = new Vector2(characterReceiver.CharacterTransform.position.x, characterReceiver.CharacterTransform.position.y - 2f);
                // Casts from 2 units below the receiver's position over this frame's step; hitting
                // the level layer ends the push.
                hit = Physics2D.Raycast(sourcePosition, dir, translation.magnitude, _levelLayer);
                if(!hit.collider)
                    characterReceiver.CharacterTransform.Translate(translation);
                else
                    pushTween?.Kill();
            });
        }
        
        private void TeleportFx(INetworkObject receiver, INetworkObject sender, EffectDescription effect)
        {
        }
    }
}
