using System;

namespace Obrovio.CMS
{
    /// <summary>
    /// نماینده نتایج حاصل بعد از به دست آوردن قفل
    /// </summary>
    [Serializable]
    public sealed class LockInfo
    {
        /// <summary>
        /// شیء قفل متناظر با نتیجه حاصله
        /// </summary>
        public LockItem LockItem { get; private set; }
        /// <summary>
        /// نتیجه حاصل از گرفتن قفل
        /// </summary>
        public LockResult Result { get; private set; }
        /// <summary>
        /// نشان دهنده موفقیت بودن قفل - مشترک یا غیر مشترک
        /// </summary>
        public bool IsObtainedSuccessfully
        {
            get
            {
                // Both the exclusive result and the shareable result count as success. Check
                // Result itself when the difference matters.
                return Result == LockResult.LockObtainedSuccessfully || Result == LockResult.LockObtainedSuccessfullyCouldBeShared;
            }
        }

        /// <summary>
        /// Created only inside this assembly. LockItem may accompany any result, so success is
        /// decided by Result, not by whether LockItem is null.
        /// </summary>
        internal LockInfo(LockItem lockItem, LockResult result)
        {
            this.LockItem = lockItem;
            this.Result = result;
        }
    }
}
