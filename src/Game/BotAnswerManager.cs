using UnityEngine;

namespace Game
{
    /// <summary>
    /// Service for the bots' answers. The server only starts it; nothing asks it anything yet.
    /// </summary>
    public class BotAnswerManager : MonoBehaviour, IBotAnswerManager
    {
        void IBotAnswerManager.Init()
        {
        }
    }
}
