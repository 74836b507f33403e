using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds the emoji database in the scene, where services are found with GetComponent; every
    /// member is the database's own.
    /// </summary>
    public class EmojiManager : MonoBehaviour, IEmojiManager
    {
        [SerializeField] private EmojiDatabase _emojiDatabase;

        private IEmojiManager Database => _emojiDatabase;

        void IEmojiManager.Init(IServices services) => Database.Init(services);
        bool IEmojiManager.IsInitialized => Database.IsInitialized;
        EmojiItem IEmojiManager.GetEmoji(int id) => Database.GetEmoji(id);
        bool IEmojiManager.IsLike(int id) => Database.IsLike(id);
        int IEmojiManager.AllCount() => Database.AllCount();
    }
}
