/*
 * Date range and interval that the web page sends with an export request.
 */
using System;

namespace Evvitor.WinForms
{
    public class ExportToExcelCmd
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Interval { get; set; }
    }
}
