/*
 * Defines serializable message types whose public fields are included in System.Text.Json output.
 * The SMS subtype adds recipient, text and routing fields. It also estimates how many SMS parts a
 * text needs and checks whether the recipient number looks valid.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Obrovio.Common.Communication.Messaging
{
	[Serializable]
	public class Message
	{
		[JsonInclude] public Guid ThisInstanceId;
		[JsonInclude] public Guid ThisMessageId;
		[JsonInclude] public long Ticks;
		[JsonInclude] public string MachineName;

		public override string ToString()
		{
			return string.Format("{0}:  {1}", MachineName, ThisMessageId);
		}
	}

	[Serializable]
	public class SmsMessage : Message
	{
		[JsonInclude] public string To;
		[JsonInclude] public string Message;
		[JsonInclude] public string Sender;
		[JsonInclude] public string Username;
		[JsonInclude] public string PartnerIp;
		[JsonInclude] public Guid? SourceId;
		[JsonInclude] public Guid? LocalGuid;
		[JsonInclude] public string OptionalTag;

		/// <summary>
		/// Texts made only of these characters get the larger per-part limits; any other character
		/// switches to the smaller ones.
		/// </summary>
		const string C_StandardCharacters = @"@£$¥èéùìòÇØøÅå_^{}\[~]|ÆæßÉ!""#¤%&'()*+,-./0123456789:;<=>?"+
		                                    @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzÄÖÑÜ§¿a-zäöñüà" + " " + "\n";

		/// <summary>
		/// Each of these counts as two. Carriage returns are removed first, so a CRLF counts as one
		/// newline worth two.
		/// </summary>
		const string C_CharactersCountedAsTwo = "^{}[]~\\|€\n";

		public bool IsMaxLengthExceeded()
		{
			return IsMaxLengthExceeded(Message);
		}
		
		public static bool IsMaxLengthExceeded(string message)
		{
			if (message == null)
				return false;

			char[] chars = message.Replace("\r",string.Empty).ToCharArray();
			int charactersCountedAsTwo = chars.Count(c => C_CharactersCountedAsTwo.Contains(c));
			int charactersTotalCount = chars.Length - charactersCountedAsTwo + 2*charactersCountedAsTwo;

			// Ten parts at most: 1530 counted characters for standard text, or 670 when any other
			// character appears.
			int maximumCharactersCount = 153 * 10;

			if (chars.Any(c => !C_StandardCharacters.Contains(c)))
			{
				maximumCharactersCount = 67 * 10;
			}

			return charactersTotalCount > maximumCharactersCount;
		}

		public byte GetPartsCount()
		{
			if (Message == null)
				return 1;

			char[] chars = Message.Replace("\r",string.Empty).ToCharArray();
			int charactersCountedAsTwo = chars.Count(c => C_CharactersCountedAsTwo.Contains(c));
			int charactersTotalCount = chars.Length - charactersCountedAsTwo + 2*charactersCountedAsTwo;

			if (chars.Any(c => !C_StandardCharacters.Contains(c)))
			{
				if (charactersTotalCount <= 70)
					return 1;
				else
					return (byte) ((charactersTotalCount + 66) / 67);
			}
			else
			{
				// One part holds 160 characters, and longer texts split into 153-character parts,
				// rounded up: 161 gives (161+152)/153 = 2, and 306 also gives 2.
				if (charactersTotalCount <= 160)
					return 1;
				else
					return (byte) ((charactersTotalCount + 152) / 153);
			}
		}
		
		public bool IsRecipientNumberIncorrect()
		{
			return IsRecipientNumberIncorrect(To);
		}

		public static bool IsRecipientNumberIncorrect(string recipientNumber)
		{
			if (string.IsNullOrWhiteSpace(recipientNumber))
				return true;

			var preparedNumber = recipientNumber.Replace(" ", string.Empty);

			if (preparedNumber.StartsWith("+"))
				preparedNumber = preparedNumber.Substring(1);

			if (preparedNumber.Any(c => !char.IsDigit(c)))
				return true;

			// After spaces and a leading plus are removed, "+48 600 100 200" becomes
			// "48600100200", 11 digits, and is accepted. Numbers without a 48 or 0048 prefix only
			// need 9 or more digits.
			if (preparedNumber.StartsWith("48"))
			{
				return preparedNumber.Length != 11;
			}
			else if (preparedNumber.StartsWith("0048"))
			{
				return preparedNumber.Length != 13;
			}
			else
			{
				if (preparedNumber.Length < 9)
					return true;
			}

			return false;
		}
	}
}
