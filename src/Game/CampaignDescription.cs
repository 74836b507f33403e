/*
 * Designer-made asset describing a campaign: its nodes in play order, its main mission, and
 * rewards per level paired with localized robot text.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/Missions/Campaign description", fileName = "CampaignDescription_")]
    public class CampaignDescription : UniqueObject
    {
        [Serializable]
        public struct LevelRewardData
        {
            public RewardData LevelReward;
            public LocalizedString DescriptionRobot;
        }
        
        /// <summary>
        /// Order matters: Campaign links each node to the one after it.
        /// </summary>
        public List<CampaignNode> Nodes;
        public MissionDescription MainMission;
        public LevelRewardData[] LevelRewards;
    }
}
