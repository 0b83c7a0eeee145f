/*
 * Common shape for dashboard items: a type, plus an optional alarm date, an optional alarm status
 * byte and an untyped value.
 */
using Evvitor.Enums;
using System;

namespace Evvitor
{
    public interface IDashboardItemBase
    {
        public DashboardItemType Type { get; set; }
        DateTime? DateAlarm { get; set; }
        byte? StatusAlarm { get; set; }
        object? Value { get; set; }
    }
}
