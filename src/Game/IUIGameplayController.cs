/*
 * Gameplay UI entry points: challenge info and windows, tutorial, reward video, mission, level,
 * bonus, rate and hint boxes, button blocking, and settable skip-mission and FPS flags.
 */
namespace Game
{
    public interface IUIGameplayController
    {
        void Init(IServices services);
        void ChallengeInfo(int state, int challengeId, uint completedPlayerId);
        /// <summary>
        /// data is an untyped object, the same type that IClientChallengeAnalyzer.Analyze returns.
        /// </summary>
        void UpdateChallengeWindow(ChallengeDescription challengeDescription, object data);
        void ShowTutorialBox(int screen, bool showAllButton);
        void ShowRewardVideoBox(RewardData rewardData, RewardVideoDescription data);
        void ShowChallengeWindow(bool _active);
        void ShowMissionMoreInfo(MissionDescription missionDescription);
        void ShowLevelInfoRobot(int level);
        void ShowQuarterBonusBox();
        void ShowDailyBonusBox();
        bool IsSkipMission { get; set; }
        bool ShowFPS { get; set; }
        void BlockSpriteButtons(bool active);
        void ShowRateMe();
        /// <summary>
        /// reset defaults to null, so ShowBonus() passes no ResetUserEndTutorial.
        /// </summary>
        void ShowBonus(ResetUserEndTutorial reset = null);
        void ShowStartRobotInfo();
        void ShowStartHint();
    }
}
