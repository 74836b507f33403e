/*
 * Gives the next mission and level as one Vector2Int, and checks whether the campaign is finished.
 */
using UnityEngine;

namespace Game
{
    public interface ICampaign
    {
        Vector2Int GetNextMissionAndLevel(int currentMissionId);
        bool isCampaignFinished(IPlayer player);
    }
}
