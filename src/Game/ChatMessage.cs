/*
 * MessagePack chat payload with fixed integer keys for sender, receiver, text and a channel byte.
 */
using MessagePack;

namespace Game
{
    [MessagePackObject]
    public class ChatMessage
    {
        [Key(0)] public uint SenderNetId;

        [Key(1)] public uint ReceiverNetId;

        [Key(2)] public string Text;
        
        [Key(3)]
        public byte Channel;
    }
}
