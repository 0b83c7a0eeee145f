/*
 * Dashboard tiles that share IDashboardItemBase. Each item class stores a typed Value and also
 * exposes it as object through an explicit interface implementation. Code holding the interface
 * can read and write any tile's value, while code holding the concrete class sees the typed one.
 * The plain item holds a string, the channel item a DashboardItemKanałValue, and the
 * alarm-notification item a list of id and message pairs. The attributes on Type are declared only
 * on the interface property and are not repeated on the classes.
 */
using System;
using Obrovio.Common.DAL.DAO.Attributes;
using DashboardItemType = Evvitor.Enums.DashboardItemType;
using DashboardItemChannelState = Evvitor.Enums.DashboardItemChannelState;

namespace Evvitor.Model
{
    #region IDashboardItemBase

    /*
     * Wymagane żeby deserializacja i serializacja działała poprawnie 
     *  https://stackoverflow.com/questions/5205225/can-you-make-an-interface-implicitly-cast-from-an-object-via-object-initialisat
     */
    public interface IDashboardItemBase
    {
        [AutomapToEnglish, TranslateEnum(typeof(DashboardItemType))]
        DashboardItemType Type { get; set; }

        DateTime? DateAlarm { get; set; }
        byte? StatusAlarm { get; set; }

        object Value { get; set; }
    }
    #endregion

    public class DashboardItem : IDashboardItemBase
    {
        public DashboardItemType Type { get; set; }
        public DateTime? DateAlarm { get; set; }
        public byte? StatusAlarm { get; set; }

        public string? Value { get; set; }

        object IDashboardItemBase.Value
        {
            get => Value;
            // Setting through the interface casts, so any value other than a string or null throws
            // InvalidCastException.
            set => Value = (string)value;
        }
    }

    public class DashboardItemKanał : IDashboardItemBase
    {
        public DashboardItemType Type { get; set; }
        public DateTime? DateAlarm { get; set; }
        public byte? StatusAlarm { get; set; }

        public DashboardItemKanałValue Value { get; set; }

        object IDashboardItemBase.Value
        {
            get => Value;
            // Same rule: only a DashboardItemKanałValue or null can be assigned through the
            // interface.
            set => Value = (DashboardItemKanałValue)value;
        }
    }

    #region wartości dla DashboardItemKanał

    public class DashboardItemKanałValue
    {
        public string Name { get; set; }
        public DashboardItemChannelState Status { get; set; }
        public short? Percent { get; set; }

        public bool CzyTrwaAutokalibracja { get; set; }

        public string? DataZakonczeniaAutokalibracji { get; set; }
    }
    #endregion

    public class DashboardItemAlarmNotification : IDashboardItemBase
    {
        public DashboardItemType Type { get; set; }
        public DateTime? DateAlarm { get; set; }
        public byte? StatusAlarm { get; set; }

        public System.Collections.Generic.List<DashboardItemAlarmNotificationValue> Value { get; set; }

        object IDashboardItemBase.Value
        {
            get => Value;
            // The cast needs exactly this list type; any other collection throws
            // InvalidCastException.
            set => Value = (System.Collections.Generic.List<DashboardItemAlarmNotificationValue>)value;
        }
    }

    #region wartości dla DashboardItemAlarmNotification

    public class DashboardItemAlarmNotificationValue
    {
        public int AlarmId { get; set; } = default(int);
        /// <summary>
        /// default(string) is null, so Message starts out null until it is set.
        /// </summary>
        public string Message { get; set; } = default(string);

        /// <summary>
        /// Declared explicitly because the two-argument constructor would otherwise remove the
        /// implicit parameterless one.
        /// </summary>
        public DashboardItemAlarmNotificationValue()
        {

        }

        public DashboardItemAlarmNotificationValue(int alarmId, string message)
        {
            AlarmId = alarmId;
            Message = message;
        }
    }
    #endregion
}
