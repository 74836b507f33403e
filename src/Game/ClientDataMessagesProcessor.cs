/*
 * Registers client handlers with the base DataMessagesProcessor, one handler per data message
 * type. Each handler forwards the payload to the matching service: missions, bonus events, chat
 * messages, chat clearing, or server time. The services are resolved once, in the constructor,
 * before the receivers are added.
 */
using System;

namespace Game
{
	public class ClientDataMessagesProcessor : DataMessagesProcessor
	{
		private readonly IClientMissionsManager _clientMissionsManager;

		private readonly IClientBonusEventsManager _clientBonusEventsManager;

		private readonly IClientChatManager _clientChatManager;

		private readonly IClientManager _clientManager;

		public ClientDataMessagesProcessor(IServices services)
			: base(services)
		{
			_clientMissionsManager = services.GetService<IClientMissionsManager>();
			_clientBonusEventsManager = services.GetService<IClientBonusEventsManager>();
			_clientChatManager = services.GetService<ClientChatManager>();
			_clientManager = services.GetService<IClientManager>();
			AddReceivers();
		}

		private void AddReceivers()
		{
			AddReceiver(DataMessageTypes.MissionsData, delegate(int conn, int id, byte[] data)
			{
				_clientMissionsManager.ApplyData(data);
			});
			AddReceiver(DataMessageTypes.BonusEventsData, delegate(int conn, int id, byte[] data)
			{
				_clientBonusEventsManager.ApplyData(data);
			});
			AddReceiver(DataMessageTypes.ChatMessage, delegate(int conn, int id, byte[] data)
			{
				_clientChatManager.ApplyData(data);
			});
			// The ClearChat handler uses none of the message arguments.
			AddReceiver(DataMessageTypes.ClearChat, delegate
			{
				_clientChatManager.ClearChat();
			});
			AddReceiver(DataMessageTypes.ServerTime, delegate(int conn, int id, byte[] data)
			{
				// The first eight bytes of the payload are read as a double, in the machine's byte
				// order.
				_clientManager.SetServerTime(BitConverter.ToDouble(data, 0));
			});
		}
	}
}
