namespace Game
{
    /// <summary>
    /// A campaign step: the mission and the player level it belongs to.
    /// </summary>
    [System.Serializable]
    public struct CampaignNode
    {
        public int MissionId;
        public int Level;
    }
}
