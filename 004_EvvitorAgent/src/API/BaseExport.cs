/*
 * Exports records for a date range as semicolon-separated text, either into a stream or into a
 * string. Each export method writes one header and then walks the range in slices from Interval,
 * handing every slice to an abstract reader that a subclass supplies. The readers write through
 * the shared streamWriter or stringBuilder field, so each method sets that field before the header
 * and reader calls. Errors are logged through the agent, not thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Evvitor.Agent.API;

public abstract class BaseExport
{
    /// <summary>
    /// A first line naming the separator, which spreadsheet programs read to split the columns.
    /// </summary>
    protected const string SeparatorHeader = "sep=;\r\n";
    protected const string Separator = ";";

    protected readonly IAgent _agent;

    /// <summary>
    /// Set by the stream methods so the subclass's _Stream members can write to it.
    /// </summary>
    protected StreamWriter streamWriter = null;
    /// <summary>
    /// Set only while WriteToString runs and reset to null when it ends.
    /// </summary>
    protected StringBuilder stringBuilder = null;

    protected abstract string Header { get; }

    protected abstract void WriteHeader_Stream();
    protected abstract void ReadPart_Stream(DateTime dateMin, DateTime dateMax);
    protected abstract void WriteHeader_String();
    protected abstract void ReadPart_String(DateTime dateMin, DateTime dateMax);

    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }

    /// <summary>
    /// The length of the parts the range is read in: ten hours, or the whole range when it is open
    /// (a missing date), rather than ten-hour slices over the millennia up to the widest date.
    /// </summary>
    private TimeSpan Interval => DateFrom == DateTime.MinValue || DateTo == DateTime.MaxValue ? DateTo - DateFrom : TimeSpan.FromHours(10);

    /// <summary>
    /// A null date leaves that side open at MinValue or MaxValue, which also makes Interval span
    /// the whole range in one slice.
    /// </summary>
    protected BaseExport(IAgent _agent, DateTime? dateFrom, DateTime? dateTo)
    {
        this._agent = _agent;
        this.DateFrom = dateFrom ?? DateTime.MinValue;
        this.DateTo = dateTo ?? DateTime.MaxValue;
    }

    public async Task<Stream> WriteToStream()
    {
        try
        {
            var outputStream = new MemoryStream();

            // leaveOpen keeps the memory stream usable after the writer is disposed, so it can be
            // rewound and returned.
            using (streamWriter = new StreamWriter(outputStream, leaveOpen: true))
            {
                TimeSpan interval = Interval;

                WriteHeader_Stream();

                DateTime dtCurrentFrom = DateFrom;

                // When DateFrom is not before DateTo, no slice is read and only the header is
                // written.
                while (dtCurrentFrom < DateTo)
                {
                    // Slices of a bounded range are at most ten hours and end at DateTo. For
                    // example, 00:00 to 25:00 gives 0–10, 10–20 and 20–25. Adjacent slices share
                    // a boundary, so the readers decide whether an end is inclusive.
                    DateTime dtCurrentTo = (dtCurrentFrom.Add(interval) < DateTo) ? dtCurrentFrom.Add(interval) : DateTo;

                    ReadPart_Stream(dtCurrentFrom, dtCurrentTo);

                    // Flushing after each slice moves its text into the stream instead of leaving
                    // it in the writer's buffer.
                    await streamWriter.FlushAsync();

                    // The step is the full interval, not dtCurrentTo: for a 00:00 to 25:00 range
                    // the last step reaches 30:00, which ends the loop.
                    dtCurrentFrom = dtCurrentFrom.Add(interval);
                }
            }

            // Rewound so the caller reads from the first byte.
            outputStream.Position = 0;
            return outputStream;
        }
        catch (Exception ex)
        {
            _agent.Logger.Write(ex);

            if (streamWriter != null)
            {
                streamWriter.Close();
                streamWriter.Dispose();
            }

            // On failure the caller gets null, not a partial stream.
            return null;
        }
    }

    /// <summary>
    /// Being async void, this returns to the caller at the first await and cannot be awaited. It
    /// takes over outputStream and disposes it when writing ends or fails.
    /// </summary>
    public async void WriteToStream(Stream outputStream, HttpContent content, TransportContext context)
    {
        try
        {
            using var safeOutputStream = outputStream;

            using var safeStreamWriter = streamWriter = new StreamWriter(outputStream);

            TimeSpan interval = Interval;

            WriteHeader_Stream();

            DateTime dtCurrentFrom = DateFrom;

            while (dtCurrentFrom < DateTo)
            {
                DateTime dtCurrentTo = dtCurrentFrom.Add(interval) < DateTo
                    ? dtCurrentFrom.Add(interval)
                    : DateTo;

                ReadPart_Stream(dtCurrentFrom, dtCurrentTo);

                await streamWriter.FlushAsync();

                dtCurrentFrom = dtCurrentFrom.Add(interval);
            }
        }
        catch (Exception ex)
        {
            _agent.Logger.Write(ex);

            streamWriter?.Close();
            streamWriter?.Dispose();

            outputStream?.Dispose();
        }
    }

    /// <summary>
    /// Builds the whole export in memory. It returns an empty string on any failure.
    /// </summary>
    public string WriteToString()
    {
        try
        {
            stringBuilder = new StringBuilder();

            TimeSpan interval = Interval;

            WriteHeader_String();

            DateTime dtCurrentFrom = DateFrom;

            while (dtCurrentFrom < DateTo)
            {
                DateTime dtCurrentTo = (dtCurrentFrom.Add(interval) < DateTo) ? dtCurrentFrom.Add(interval) : DateTo;

                ReadPart_String(dtCurrentFrom, dtCurrentTo);

                dtCurrentFrom = dtCurrentFrom.Add(interval);
            }

            return stringBuilder.ToString();
        }
        catch (Exception ex)
        {
            _agent.Logger.Write(ex);

            return string.Empty;
        }
        finally
        {
            // The result string already exists by now, so clearing only releases the builder's
            // buffer.
            if (stringBuilder != null)
            {
                stringBuilder.Clear();
                stringBuilder = null;
            }
        }
    }
}
