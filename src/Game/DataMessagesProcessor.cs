/*
 * Routes incoming data messages to handlers by type: subclasses register one action per
 * DataMessageTypes through AddReceiver, and ProcessMessage casts the int id and invokes the
 * matching action.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	public abstract class DataMessagesProcessor: IDataMessagesProcessor
	{
		private readonly Dictionary<DataMessageTypes, Action<int, int, byte[]>> _receivers =
			new Dictionary<DataMessageTypes, Action<int, int, byte[]>>();
		
		protected DataMessagesProcessor(IServices services)
		{
		}

		protected void AddReceiver(DataMessageTypes dataMessageType, Action<int,int, byte[]> action)
		{
			_receivers.Add(dataMessageType, action);
		}
		
		void IDataMessagesProcessor.ProcessMessage(int connection, int id, byte[] data)
		{
			var type = (DataMessageTypes) id;
			// Ids with no registered receiver are ignored silently.
			if (_receivers.ContainsKey(type))
			{
				_receivers[type].Invoke( connection, id, data);
			}

		}
	}
}
