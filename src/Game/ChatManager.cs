/*
 * Relays player chat. Init must run first to fetch the transmitter and player registry; ApplyData
 * then decodes each message, checks who sent it, and forwards the original bytes to one receiver
 * or to everyone.
 */
using MessagePack;

namespace Game
{
    public class ChatManager: IChatManager, IInitalizable
    {
        private IServerTransmitter _serverTransmitter;
        private IServerManager _serverManager;

        void IInitalizable.Init(IServices services)
        {
            _serverTransmitter = services.GetService<IServerTransmitter>();
            _serverManager = services.GetService<IServerManager>();
        }

        void IChatManager.ApplyData(IPlayer sender, byte[] data)
        {
            var chatMessage = MessagePackSerializer.Deserialize<ChatMessage>(data);
            // Drops the message if it is null or its SenderNetId differs from the sending player's
            // NetId, so one player cannot post under another's id.
            if (chatMessage == null || chatMessage.SenderNetId != sender.NetId)
            {
                return;
            }

            var channel = (ChatChannels)chatMessage.Channel;
            if (channel == ChatChannels.Private)
            {
                // If the receiver id is not in Players, the private message is dropped silently,
                // and the sender gets no copy.
                if (_serverManager.Players.TryGetValue(chatMessage.ReceiverNetId, out var receiver))
                {
                    _serverTransmitter.SendDataToClient(receiver.ConnectionToClientId, PacketTypes.Chat, data);
                }
            }
            else
            {
                _serverTransmitter.SendDataToAll(PacketTypes.Chat, data);
            }
        }

        void IChatManager.ClearChat()
        {
            // The payload is empty; the packet type alone carries the clear request.
            _serverTransmitter.SendDataToAll(PacketTypes.ChatClear, new byte[0]);
        }
    }
}
