/*
 * Holds one recycle bin item as an immutable record. The constructor copies its eight arguments
 * into properties with private setters, so the values are fixed once the entry is built.
 * ExtraObjectId, DateDeleted and IsFolder are nullable, so an entry can leave them out, and
 * nothing here checks the values passed in.
 */
using Obrovio.CMS.Security;
using System;

namespace Obrovio.CMS.RecycleBin
{
    public class RecycleBinEntry
    {
        public RecycleBinEntry(int objectId, int? extraObjectId, string name, CmsObjectType objectType, string location, DateTime? dateDeleted, string deletedLogin, bool? isFolder)
        {
            ObjectId = objectId;
            ExtraObjectId = extraObjectId;
            Name = name;
            ObjectType = objectType;
            Location = location;
            DateDeleted = dateDeleted;
            DeletedLogin = deletedLogin;
            IsFolder = isFolder;
        }

        public int ObjectId { get; private set; }

        public int? ExtraObjectId { get; private set; }

        public string Name { get; private set; }

        public CmsObjectType ObjectType { get; private set; }

        public string Location { get; private set; }

        public DateTime? DateDeleted { get; private set; }

        public string DeletedLogin { get; private set; }

        public bool? IsFolder { get; private set; }
    }
}
