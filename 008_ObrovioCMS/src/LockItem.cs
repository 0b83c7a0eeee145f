using System;

namespace Obrovio.CMS
{
    /// <summary>
    /// نماینده قفل ایجاد شده در سیستم
    /// شامل تمامی جزیات مربوط به قفل میباشد
    /// </summary>
    [Serializable]
    public class LockItem
    {
        /// <summary>
        /// شناسه قفل
        /// </summary>
        public Guid LockId { get; set; }
        /// <summary>
        /// نوع شیء ایجاد کننده قفل
        /// </summary>
        public byte ObjectTypeId { get; private set; }
        /// <summary>
        /// شیء ایجاد کننده قفل
        /// </summary>
        public long ObjectId { get; private set; }
        /// <summary>
        /// زمان ایجاد قفل
        /// </summary>
        public DateTime Obtained { get; private set; }
        /// <summary>
        /// زمانی که قفل منقضی می گردد
        /// </summary>
        public DateTime ValidTo { get; set; }
        /// <summary>
        /// شناسه کاربر ایجاد کننده قفل
        /// </summary>
        public int UserId { get; private set; }
        /// <summary>
        /// لاگین کاربر
        /// </summary>
        public string Login { get; private set; }
        /// <summary>
        /// ای پی کاربر
        /// </summary>
        public string ClientIp { get; private set; }
        /// <summary>
        /// آدرس درخواست کننده
        /// </summary>
        public string Url { get; private set; }
        /// <summary>
        /// شناسه برنامه ایجاد کننده قفل
        /// </summary>
        public byte ApplicationId { get; private set; }
        /// <summary>
        /// نام سرور ایجاد کننده قفل
        /// </summary>
        public string ServerName { get; private set; }
        /// <summary>
        /// نام نمونه برنامه ایجاد کننده قفل
        /// </summary>
        public string InstanceName { get; private set; }

        /// <summary>
        /// Only the locking code in this assembly builds lock records. Outside callers can change
        /// only LockId and ValidTo afterward.
        /// </summary>
        internal LockItem(Guid lockId,
            byte objectTypeId,
            long objectId,
            DateTime obtained,
            DateTime validTo,
            int userId,
            string login,
            string clientIp,
            string url,
            byte applicationId,
            string serverName,
            string instanceName)
        {
            LockId = lockId;
            ObjectTypeId = objectTypeId;
            ObjectId = objectId;
            Obtained = obtained;
            // ValidTo stays settable so an existing lock's expiry can be moved without creating a
            // new record.
            ValidTo = validTo;
            UserId = userId;
            Login = login;
            ClientIp = clientIp;
            Url = url;
            ApplicationId = applicationId;
            ServerName = serverName;
            InstanceName = instanceName;
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}; {2}, {3} ({4}) - {5}",
                ObjectTypeId,
                ObjectId,
                ValidTo,
                Login,
                UserId,
                ClientIp);
        }
    }
}
