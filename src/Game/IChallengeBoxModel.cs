namespace Game
{
    /// <summary>
    /// The challenge box the hall shows or hides.
    /// </summary>
    public interface IChallengeBoxModel
    {
        bool ShowHide { get; }
        void Show();
        void Hide();
    }
}
