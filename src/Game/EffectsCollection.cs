/*
 * Asset holding the list of effect descriptions; EffectsManager reads it to map each effect Id to
 * its type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/EffectsCollection", fileName = "EffectsCollection")]
    public class EffectsCollection : ScriptableObject
    {
        [SerializeField] private List<EffectDescription> _effects;

        public List<EffectDescription> Effects => _effects;
    }
}
