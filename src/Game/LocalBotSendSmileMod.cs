/*
 * Makes a bot send emoji at nearby players on a random cooldown. Update alternates between
 * counting the cooldown down and, once ready, checking each player character's distance to the
 * bot's smile pivot; a player within SendSmileRange triggers the attack animation, an optional
 * sound and a local smile sent through the client manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class LocalBotSendSmileMod : IBotSendSmileMod, IUpdatable
    {
        public LocalBotSendSmileMod(IServices services, ICharacterView characterView, BotSettings botSettings)
        {
            _services = services;
            _clientManager = services.GetService<IClientManager>();
            _botSettings = botSettings;
            _characterView = characterView;
            _soundManager = services.GetService<ISoundManager>();
            _emojiManager = services.GetService<IEmojiManager>();
        }
        
        private readonly BotSettings _botSettings;
        private readonly IClientManager _clientManager;
        private readonly ICharacterView _characterView;
        private readonly ISoundManager _soundManager;
        private readonly IServices _services;
        private readonly IEmojiManager _emojiManager;

        /// <summary>
        /// Both start at default values, so the first Update drops the timer below zero, rolls a
        /// delay and becomes ready.
        /// </summary>
        private bool _readyToSend;
        private float _attackTimer;
        
        void IUpdatable.Update()
        {
            if (_readyToSend)
            {
                // Works on a copy of the character values taken this frame.
                List<ICharacter> localPlayers = new List<ICharacter>(_clientManager.Characters.Values);

                for (int i = 0; i < localPlayers.Count; i++)
                {
                    if (localPlayers[i] != null && localPlayers[i].CharacterTransform != null && 
                        localPlayers[i].GetNetworkObjectType == NetworkObjectTypes.Player)
                    {
                        Vector2 targetPos = new Vector2(localPlayers[i].CharacterTransform.position.x, localPlayers[i].CharacterTransform.position.y);
                        Vector2 sourcePos = new Vector2(_characterView.GetSmilePivot.position.x, _characterView.GetSmilePivot.position.y);
                        // Distance uses only x and y, so depth differences are ignored.
                        if ((targetPos - sourcePos).magnitude < (_botSettings.SendSmileSettings.SendSmileRange))
                        {
                            // Clearing the flag here does not stop the loop, so each player in
                            // range this frame triggers its own send.
                            _readyToSend = false;
                            var sendSmileId = _botSettings.SendSmileSettings.SendEmojies[Random.Range(0, _botSettings.SendSmileSettings.SendEmojies.Length)].Id;
                            _characterView.GetAnimator.SetTrigger("attack");
                            if (_characterView.GetCustomizeController().VechicleAnimator != null)
                            {
                                _characterView.GetCustomizeController().VechicleAnimator.SetTrigger("attack");
                            }
                            if (_botSettings.SendSmileSettings.SendSmileSfx != Sounds.none)
                            {
                                _soundManager.Play2DSound(_characterView.GetSmilePivot.position, _botSettings.SendSmileSettings.SendSmileSfx, _botSettings.SendSmileSettings.SendSfxMinMaxDistance);
                            }
                            // The sender id is the net id of the player service, sent alongside
                            // the bot's local id.
                            uint senderNetId = _services.GetService<IPlayer>().NetId;
                            _clientManager.SendLocalSmile(sendSmileId, _characterView.LocalId,senderNetId);
                        }
                    }
                }
            }
            else
            {
                _attackTimer -= _clientManager.DeltaTime;
                if (_attackTimer < 0)
                {
                    // The delay is rolled when the cooldown ends and then counts down after the
                    // next send, e.g. a roll of 2 gives 2 seconds of cooldown.
                    _attackTimer = Random.Range(_botSettings.SendSmileSettings.SendSmileDelay.x,
                        _botSettings.SendSmileSettings.SendSmileDelay.y);
                    _readyToSend = true;
                }
            }
        }

        void IBotSendSmileMod.ResetSendSmileTimer()
        {
            // Rerolls the timer without touching the ready flag, so it changes a cooldown in
            // progress or, if already ready, the one after the next send.
            _attackTimer = Random.Range(_botSettings.SendSmileSettings.SendSmileDelay.x,
                _botSettings.SendSmileSettings.SendSmileDelay.y);
        }
    }
}
