/*
 * Designer-made tuning for a single effect: its type, timing, range, sounds, visual object,
 * animations, teleport target and push strength, plus localized scene and zone names.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/EffectDescription", fileName = "Effect_")]
    public class EffectDescription : ScriptableObject
    {
        /// <summary>
        /// EffectsManager maps this Id to EffectType; two entries with the same Id in a collection
        /// make its Init throw.
        /// </summary>
        [UniqueIdentifier] public int Id;
        public EffectTypes EffectType;
        public TypeOfEffect TypeOfEffect;
        public float Duration;
        public float Distance;
        public bool OnlyLocalPlayer;
        public Sounds Sfx;
        public Sounds SfxTeleportOut;
        public Vector2 SfxDistances;
        public float SfxVloumeCoef;
        public float SpeedAdd;
        public string TeleportLocation;
        public bool LocalTeleport;
        /// <summary>
        /// Push speed in units per second; the total push distance is roughly this times Duration.
        /// </summary>
        public float PushPower;
        public GameObject FxObject;
        public Vector3 FxObjectPosition;
        public float LocalApplyDelay;
        public AnimationClip[] Clips;
        public List<EffectDescription> ExceptCombination;
        public Vector2 TeleportToPosition;
        public LocalizedString SceneName;
        public LocalizedString ZoneName;
    }
}
