/*
 * Lets the timer for sending a bot's smiles be restarted.
 */
namespace Game
{
    public interface IBotSendSmileMod
    {
        void ResetSendSmileTimer();
    }
}
