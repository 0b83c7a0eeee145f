/*
 * Exports event records from the agent's data layer as semicolon-separated text, either into a
 * stream writer or into a string builder held by the base export. The base class runs the export:
 * it writes the header first and then reads the requested period in parts. Each part is fetched
 * with Zdarzenia_GetFromPeriod and written as one row per event.
 */
using Evvitor.Extensions;
using System;

namespace Evvitor.Agent.API
{
	public class ZdarzeniaExport : BaseExport
	{
		public ZdarzeniaExport(IAgent _agent, DateTime? dateFrom, DateTime? dateTo) : base(_agent, dateFrom, dateTo)
		{
			// A null bound becomes DateTime.MinValue or DateTime.MaxValue, so a missing date
			// leaves that side of the period open.
			DateFrom = dateFrom ?? DateTime.MinValue;
			DateTo = dateTo ?? DateTime.MaxValue;
		}

		protected override string Header
		{
			// Four columns, each closed by a semicolon, matching the four semicolon-terminated
			// fields written for each row.
			get { return "Data; Typ; Zdarzenie; Opis;"; }
		}




		#region stream
		/// <summary>
		/// The header is written synchronously, so it is complete when the method returns.
		/// </summary>
		protected override void WriteHeader_Stream()
		{
			streamWriter.Write(SeparatorHeader);
			streamWriter.WriteLine(Header);
		}

		protected override void ReadPart_Stream(DateTime dateMin, DateTime dateMax)
		{
			var data = _agent.AgentDAL.Zdarzenia_GetFromPeriod(dateMin, dateMax);
			var count = data.Length;
			for (int i = 0; i < count; i++)
			{
				var item = data[i];
				// Fields follow the header's column order. The date is written as dd-MM-yyyy
				// HH:mm:ss, and the text fields pass through ReplacePolishCharacters.
				streamWriter.Write(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataZdarzenia));
				streamWriter.Write($"{item.TypZdarzenia.ToString().ReplacePolishCharacters()};");
				streamWriter.Write($"{Helper.ChangeRodzajZdarzeniaEnumToString(item.RodzajZdarzenia).ReplacePolishCharacters()};");
				streamWriter.WriteLine($"{item.Opis.ReplacePolishCharacters()};");
			}
		}
		#endregion stream


		#region string
		protected override void WriteHeader_String()
		{
			stringBuilder.Append(SeparatorHeader);
			stringBuilder.AppendLine(Header);
		}

		protected override void ReadPart_String(DateTime dateMin, DateTime dateMax)
		{
			var data = _agent.AgentDAL.Zdarzenia_GetFromPeriod(dateMin, dateMax);
			foreach (var item in data)
			{
				// Uses the same row format as the stream variant, so both outputs match.
				stringBuilder.Append(string.Format("{0:dd-MM-yyyy HH:mm:ss};", item.DataZdarzenia));
				stringBuilder.Append($"{item.TypZdarzenia.ToString().ReplacePolishCharacters()};");
				stringBuilder.Append($"{Helper.ChangeRodzajZdarzeniaEnumToString(item.RodzajZdarzenia).ReplacePolishCharacters()};");
				stringBuilder.AppendLine($"{item.Opis.ReplacePolishCharacters()};");
			}
		}
		#endregion string
	}
}
