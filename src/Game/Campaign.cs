/*
 * Turns a campaign description into a lookup from each node's mission id to the mission and level
 * of the node after it, so callers can step through the campaign in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Campaign : ICampaign
    {
        private readonly float _startTime;
        private Dictionary<int, Vector2Int> _nextMissionAndLevel = new Dictionary<int, Vector2Int>();

        public Campaign(CampaignDescription campaignDescription, float startTime)
        {
            _startTime = startTime;
            // Starts at 1, pairing node i-1 with node i; e.g. nodes A/1, B/2, C/3 give A to (B, 2)
            // and B to (C, 3); a repeated mission id throws on Add.
            for (int i = 1; i < campaignDescription.Nodes.Count; i++)
            {
                var missionAndLevel =
                    new Vector2Int(campaignDescription.Nodes[i].MissionId, campaignDescription.Nodes[i].Level);
                _nextMissionAndLevel.Add(campaignDescription.Nodes[i-1].MissionId, missionAndLevel);
            }
        }

        Vector2Int ICampaign.GetNextMissionAndLevel(int currentMissionId)
        {
            if (_nextMissionAndLevel.TryGetValue(currentMissionId, out var result))
            {
                return result;
            }
            // The last node, or an unknown mission, yields (0, 0).
            return Vector2Int.zero;
        }
        
        bool ICampaign.isCampaignFinished(IPlayer player)
        {
            return false;
        }
    }
}
