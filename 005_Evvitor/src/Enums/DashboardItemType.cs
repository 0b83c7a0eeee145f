namespace Evvitor.Enums
{
    //typy elementów na dashboard-ie (układ i wartości, które mogą przyjmować elementy określone jako properties obiektu IDashboardItemBase są zależne od typu elementu)
    public enum DashboardItemType : byte
    {
        /// <summary>
        /// url to channel take 2 to 11 implicitly. alarmNotification is pinned at 20, leaving 12 to
        /// 19 unused.
        /// </summary>
        connection = 1,
        url,
        alarms,
        death,
        closing,
        temperature,
        flowmeter,
        pump,
        lid,
        chart,
        channel,
        alarmNotification = 20,
    }
}
