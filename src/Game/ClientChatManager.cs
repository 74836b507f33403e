/*
 * Censors chat text both when it is sent and when it arrives, using a word list loaded from
 * Resources at Profanity/ plus the current localization language. Outgoing text is censored,
 * packed into a MessagePack ChatMessage with the local and receiver net ids, and sent through the
 * transmitter. Incoming payloads are deserialized, and messages the local player sent are dropped.
 * The rest are censored and raised through OnChatMessage, while ClearChat only raises OnClearChat.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MessagePack;
using UnityEngine;

namespace Game
{
	public class ClientChatManager : IClientChatManager
	{
		public class Censor
		{
			public IList<string> CensoredWords { get; private set; }

			public Censor(IEnumerable<string> censoredWords)
			{
				if (censoredWords == null)
				{
					throw new ArgumentNullException("censoredWords");
				}
				// The words are copied into a new list, and a null source throws immediately.
				CensoredWords = new List<string>(censoredWords);
			}

			public string CensorText(string text)
			{
				if (text == null)
				{
					throw new ArgumentNullException("text");
				}
				string text2 = text;
				foreach (string censoredWord in CensoredWords)
				{
					string regexPattern = ToRegexPattern(censoredWord);
					// Each word's pattern is applied in turn to the output of the previous one,
					// matching case-insensitively and culture-invariantly.
					text2 = Regex.Replace(text2, regexPattern, StarCensoredMatch, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
				}
				return text2;
			}

			private static string StarCensoredMatch(Match m)
			{
				string text = m.Captures[0].Value;
				// Using the same number of stars keeps the text length unchanged.
				return new string('*', text.Length);
			}

			private string ToRegexPattern(string wildcardSearch)
			{
				// Turns a wildcard word into a regex. A * becomes a lazy run of any characters, a
				// ? becomes one character, and the result is wrapped in word boundaries. For
				// example, "bad*" gives \bbad.*?\b and "*bad" gives \b(^\b)*?bad\b.
				string text = Regex.Escape(wildcardSearch);
				text = text.Replace("\\*", ".*?");
				text = text.Replace("\\?", ".");
				if (text.StartsWith(".*?"))
				{
					text = text.Substring(3);
					text = "(^\\b)*?" + text;
				}
				return "\\b" + text + "\\b";
			}
		}

		private readonly IClientTransmitter _clientTransmitter;

		private readonly IClientManager _clientManager;

		private readonly Censor _censor;

		public event Action<ChatMessage> OnChatMessage;

		public event Action OnClearChat;

		public ClientChatManager(IServices services)
		{
			_clientManager = services.GetService<IClientManager>();
			_clientTransmitter = services.GetService<IClientTransmitter>();
			TextAsset textAsset = Resources.Load<TextAsset>("Profanity/" + I2.Loc.LocalizationManager.CurrentLanguage);
			// Split() with no arguments splits on any whitespace, so each token in the asset is
			// one word or pattern.
			_censor = new Censor(textAsset.text.Split());
		}

		string IClientChatManager.ValidMessage(string message)
		{
			return _censor.CensorText(message);
		}

		void IClientChatManager.SendMessage(uint receiver, ChatChannels channel, string text)
		{
			string text2 = _censor.CensorText(text);
			byte[] data = MessagePackSerializer.Serialize(new ChatMessage
			{
				SenderNetId = _clientManager.LocalPlayerNetId,
				ReceiverNetId = receiver,
				Channel = (byte)channel,
				Text = text2
			});
			_clientTransmitter.SendData(70, data);
		}

		void IClientChatManager.ApplyData(byte[] data)
		{
			ChatMessage chatMessage = MessagePackSerializer.Deserialize<ChatMessage>(data);
			// Text is censored again on arrival, not only by the sender.
			if (chatMessage != null && chatMessage.SenderNetId != _clientManager.LocalPlayerNetId)
			{
				chatMessage.Text = _censor.CensorText(chatMessage.Text);
				this.OnChatMessage?.Invoke(chatMessage);
			}
		}

		void IClientChatManager.ClearChat()
		{
			this.OnClearChat?.Invoke();
		}
	}
}
