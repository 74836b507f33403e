/*
 * Defines one mission as an editor-created asset: its localized texts and icons, the player
 * actions to count, the inventory resources to hold, and its reward, duration and type. Mission
 * reads MissionPlayerActions, MissionTargetResources, CompleteReward, Duration and uniqueId from
 * it. GetImprint turns the actions' imprint parameters into the per-action list that PlayerMission
 * compares incoming actions against.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Game {
    [CreateAssetMenu(menuName = "Custom/Missions/Mission description", fileName = "MissionDescription_")]
    public class MissionDescription : UniqueObject {
        [Serializable]
        public struct MissionPositionArrow {
            public IndicatorTypes Types;
            public bool UIElement;
            public int UIElementAngle;
            public Vector2 OnScreenOffset;
            public bool OnScreenIconHide;
            public bool OffScreenIconHide;
            public string UITagLinkToObject;
            public Vector2 Position;
            [Popup("Level1", "Level2", "Level3", "Level4")]
            public string Level;

            public bool LocalUser;
            public int BotUniqueId;

            [SerializeField] [PreviewTexture(100)]
            public string Image;
            
            /// <summary>
            /// Sets the defaults for a new arrow, such as Level "Level1" and empty image and tag
            /// strings.
            /// </summary>
            public MissionPositionArrow(object _object) {
                Types = IndicatorTypes.Default;
                UIElement = false;
                OnScreenOffset = Vector2.zero;
                OnScreenIconHide = false;
                OffScreenIconHide = false;
                Position = Vector2.zero;
                Level = "Level1";
                BotUniqueId = 0;
                Image = "";
                UIElementAngle = 0;
                UITagLinkToObject = "";
                LocalUser = false;
            }
        }

        [Serializable]
        public struct MissionPlayerAction {
            /// <summary>
            /// Matched against PlayerAction.GetHash() by Mission's filter and by
            /// MissionProgress.PlayerActionId.
            /// </summary>
            public long PlayerActionHash;
            public int Count;
            /// <summary>
            /// PlayerMission compares only each element's x against the action's imprint; an empty
            /// array means no imprint check.
            /// </summary>
            public Vector2Int[] ImprintParameters;
        }

        [SerializeField] private CurrencyDefinition[] _skipPrice;

        public I2.Loc.LocalizedString MissionName;
        public I2.Loc.LocalizedString Description;
        public I2.Loc.LocalizedString DescriptionBuble;
        public I2.Loc.LocalizedString DescriptionMore;
        public int Level;
        [PreviewTexture(80)] public string IconCharacterInfo;
        [PreviewTexture(80)] public string IconCharacterItem;
        [PreviewTexture(80)] public string DetailsImage;
        [PreviewTexture(80)]public string IconReward;
        public EmojiItem[] MissionEmojies;
        public List<MissionPlayerAction> MissionPlayerActions;
        public List<MissionPositionArrow> MissionPositionArrows;
        /// <summary>
        /// Each entry is a resource id and a minimum amount, as read by PlayerMission's resource
        /// check.
        /// </summary>
        public List<Vector2Int> MissionTargetResources;
        public RewardData CompleteReward;
        /// <summary>
        /// Zero or negative makes the mission unlimited; otherwise it is measured in the same time
        /// units passed to IsExpired.
        /// </summary>
        public float Duration;
        public Vector2 Location;
        public MissionTypes MissionType;
        public uint SortIndex;

        public CurrencyDefinition[] SkipPrice
        {
            get => _skipPrice;
            set => _skipPrice = value;
        }

        /// <summary>
        /// Builds a fresh list with one entry per action in the same order: a copied array, or null
        /// when the action has no imprint parameters, so callers can index it alongside the action
        /// list.
        /// </summary>
        public List<Vector2Int[]> GetImprint() {
            var result = new List<Vector2Int[]>();
            for (int i = 0; i < MissionPlayerActions.Count; i++) {
                var action = MissionPlayerActions[i];
                if (action.ImprintParameters.Length > 0) {
                    Vector2Int[] imprint = new Vector2Int[action.ImprintParameters.Length];
                    for (int c = 0; c < action.ImprintParameters.Length; c++) {
                        imprint[c] = action.ImprintParameters[c];
                    }
                    result.Add(imprint);
                }
                else {
                    result.Add(null);
                }
            }
            return result;
        }
    }
}
