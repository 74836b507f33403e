/*
 * Tutorial control: Init, hooks called on actions such as sending a smile, leaving customization
 * or destroying a bot, step and state flags, and EndTutorial.
 */
namespace Game
{
    public interface ITutorialManager
    {
        void Init(IServices services);
        void HideFacebookBtn();
        void ShowTeleport(int step);
        void OnSendSmile(int idSmile);
        void OnInitTutorial();
        /// <summary>
        /// id defaults to 0 when callers omit it.
        /// </summary>
        void OnExitCustomization(int id = 0);
        void OnDestroyBot();
        bool IsWorkTutorial { get; }
        bool IsEnableTutorial { get; }
        int GetStepTutorial { get; }
        void EndTutorial();
    }
}
