/*
 * Turns the alarms that the agent's data layer returns for a period into semicolon-separated lines
 * after a header. It has a stream-writer path and a string-builder path, and the two produce the
 * same text.
 */
using Evvitor.Extensions;
using System;

namespace Evvitor.Agent.API
{
	/// <summary>
	/// Exports the alarms started in the period as semicolon-separated text, one line per alarm,
	/// with Polish characters replaced in the text column.
	/// </summary>
	public class AlarmyExport : BaseExport
	{
		public AlarmyExport(IAgent _agent, DateTime? dateFrom, DateTime? dateTo) : base(_agent, dateFrom, dateTo) { }

		/// <summary>
		/// Four column names, each followed by ';', matching the trailing ';' on every data row.
		/// </summary>
		protected override string Header
		{
			get { return "Data rozpoczecia; Data zakonczenia; Rodzaj; Stopien;"; }
		}

		#region stream
		/// <summary>
		/// SeparatorHeader comes from the base class and is written before the column names on the
		/// same line.
		/// </summary>
		protected override void WriteHeader_Stream()
		{
			streamWriter.Write(SeparatorHeader);
			streamWriter.WriteLine(Header);
		}

		protected override void ReadPart_Stream(DateTime dateMin, DateTime dateMax)
		{
			var data = _agent.AgentDAL.Alarm_GetFromPeriod(dateMin, dateMax);
			var count = data.Length;
			for (int i = 0; i < count; i++)
			{
				var item = data[i];
				// Each field ends with ';' and the level ends the line, so every row has exactly
				// four fields, like the header.
				streamWriter.Write(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataRozpoczęcia));
				streamWriter.Write(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataZakończenia));
				streamWriter.Write($"{Helper.ChangeRodzajAlarmuEnumToString(item.RodzajAlarmu).ReplacePolishCharacters()};");
				streamWriter.WriteLine($"{item.StopienAlarmu};");
			}
		}
		#endregion stream


		#region string
		protected override void WriteHeader_String()
		{
			stringBuilder.Append(SeparatorHeader);
			stringBuilder.AppendLine(Header);
		}

		/// <summary>
		/// Writes the same rows as ReadPart_Stream, but into the string builder, so a change to the
		/// columns has to be made in both methods.
		/// </summary>
		protected override void ReadPart_String(DateTime dateMin, DateTime dateMax)
		{
			var data = _agent.AgentDAL.Alarm_GetFromPeriod(dateMin, dateMax);
			foreach (var item in data)
			{
				stringBuilder.Append(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataRozpoczęcia));
				stringBuilder.Append(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataZakończenia));
				stringBuilder.Append($"{Helper.ChangeRodzajAlarmuEnumToString(item.RodzajAlarmu).ReplacePolishCharacters()};");
				stringBuilder.AppendLine($"{item.StopienAlarmu};");
			}
		}
		#endregion string
	}
}
