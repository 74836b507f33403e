/*
 * Reward data lookup by int id after Init.
 */
namespace Game
{
    public interface IRewardVideoManager
    {
        void Init(IServices services);
        RewardData GetRewadVideo(int id);
    }
}
