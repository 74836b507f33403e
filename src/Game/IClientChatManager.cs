/*
 * Chat goes out through SendMessage and comes in as bytes through ApplyData, with events
 * announcing new messages and a cleared chat.
 */
using System;

namespace Game
{
    public interface IClientChatManager
    {
        event Action<ChatMessage> OnChatMessage;
        event Action OnClearChat;
        void SendMessage(uint receiver, ChatChannels channel, string text);
        void ApplyData(byte[] data);
        void ClearChat();
        string ValidMessage(string message);
    }
}
