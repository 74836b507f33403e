/*
 * Tracks a bot's health against a table of emoji ids and the damage each one deals. A hit that
 * brings health to zero or below marks the bot dead, plays the die animation and defeat sound and
 * raises OnDie; a smaller hit plays the damage animation and sound. OnHealthChanged follows in
 * both cases with the new health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game
{
    public class LocalBotDamageMod : IBotDamageMod, IUpdatable
    {
        private int _health;
        private bool _isDead;
        
        private readonly Dictionary<int, int> _damageSmiles;
        private readonly BotDamageSettings _damageSettings;
        private readonly ICharacterView _characterView;
        private readonly ISoundManager _soundManager;

        public event Action OnDie;
        public event Action<int> OnHealthChanged;

        public LocalBotDamageMod(IServices services, ICharacterView characterView, BotDamageSettings damageSettings)
        {
            _damageSmiles = new Dictionary<int, int>();
            for (int i = 0; i < damageSettings.DamageEmojies.Count; i++)
            {
                var e = damageSettings.DamageEmojies[i];
                // Dictionary.Add throws if two entries share an emoji id.
                _damageSmiles.Add(e.Emoji.Id,e.Damage);
            }

            // Integer Random.Range excludes the upper bound, so with Health (20, 30) health starts
            // between 20 and 29.
            _health = UnityEngine.Random.Range(damageSettings.Health.x,damageSettings.Health.y);
            _characterView = characterView;
            _damageSettings = damageSettings;
            _soundManager = services.GetService<ISoundManager>();
        }

        void IBotDamageMod.ProcessSmile(int smileId, uint senderNetId)
        {
            // Unlisted emoji are ignored. Emoji received after death are ignored, so OnDie fires
            // only once.
            if (!_isDead && _damageSmiles.TryGetValue(smileId, out int damage))
            {
                // Example: health 10 and a hit of 12 leave -2, which kills, and listeners then
                // receive -2.
                _health -= damage;
                if (_health <= 0)
                {
                    _isDead = true;
                    // OnDie is raised before the final OnHealthChanged, so death handlers run
                    // first.
                    Die();
                    OnHealthChanged?.Invoke(_health);
                }
                else
                {
                    Damage();
                    OnHealthChanged?.Invoke(_health);
                }
            }
        }

        int IBotDamageMod.Health => _health;

        void IUpdatable.Update()
        {
        }

        private void Die()
        {
            _characterView.GetAnimator.SetBool("die", true);
            // The vehicle animator is optional and is only animated when present.
            if (_characterView.GetCustomizeController().VechicleAnimator != null)
            {
                _characterView.GetCustomizeController().VechicleAnimator.SetBool("die", true);
            }
            if (_damageSettings.DefeatSfx != Sounds.none)
            {
                _soundManager.Play2DSound(_characterView.GetSmilePivot.position, _damageSettings.DefeatSfx, _damageSettings.DefeatSfxMinMaxDistances);
            }
            OnDie?.Invoke();
        }

        private void Damage()
        {
            _characterView.GetAnimator.SetTrigger("damage");
            if (_characterView.GetCustomizeController().VechicleAnimator != null)
            {
                _characterView.GetCustomizeController().VechicleAnimator.SetTrigger("damage");
            }

            if (_damageSettings.DamageSfx != Sounds.none)
            {
                _soundManager.Play2DSound(_characterView.GetSmilePivot.position, _damageSettings.DamageSfx, _damageSettings.DamageSfxMinMaxDistances);
            }
        }
    }
}
