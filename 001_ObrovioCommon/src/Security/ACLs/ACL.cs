/*
 * Holds one access control list in memory: the identity and change details of a secured object,
 * plus a list of permission entries keyed by user role. The data access layer builds instances
 * through the internal constructor and fills them through Entries or ImportACLEntry. Instances can
 * be written out as XML, but reading them back from XML is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Obrovio.Common.Security.ACLs
{
	[Serializable]
	public class ACL : IXmlSerializable
	{
		/// <summary>
		/// Stays null until the ACL is first saved; the data layer then sets it through the
		/// internal setter when dbo.ACLEdit reports a new ACL.
		/// </summary>
		private Guid? id;

		private int objectId;

		private byte objectTypeId;

		private DateTime dateModified;

		private int version;

		private string modifiedBy;

		private int userId;

		private List<ACLEntry> entries;

		public Guid? Id
		{
			get
			{
				return id;
			}
			internal set
			{
				id = value;
			}
		}

		public int ObjectId => objectId;

		public byte ObjectTypeId => objectTypeId;

		public DateTime DateModified => dateModified;

		public int Version => version;

		public string ModifiedBy => modifiedBy;

		public int UserId => userId;

		public List<ACLEntry> Entries => entries;

		public ACLEntry this[byte applicationId, int userRoleId]
		{
			get
			{
				// Matches on role id only. If role ids repeat, the first entry in list order wins,
				// and the result is null when none matches.
				IEnumerable<ACLEntry> query = from e in entries
				where e.UserRoleId == userRoleId
				select e;
				return query.FirstOrDefault();
			}
		}

		internal ACL(Guid? id, int objectId, byte objectTypeId, DateTime dateModified, int version, string modifiedBy, int userId)
		{
			this.id = id;
			this.objectId = objectId;
			this.objectTypeId = objectTypeId;
			this.dateModified = dateModified;
			this.version = version;
			this.modifiedBy = modifiedBy;
			this.userId = userId;
			entries = new List<ACLEntry>();
		}

		public bool ImportACLEntry(ACLEntry aentry)
		{
			// A role that is already present is skipped, so importing the same role twice keeps
			// the first entry and returns false. Otherwise a copy bound to this ACL is added.
			if (Entries.Find(ae => ae.UserRoleId == aentry.UserRoleId) == null)
			{
				Entries.Add(new ACLEntry(this, aentry.UserRoleId, aentry.CanAccess, aentry.CanWrite, aentry.CanDelete, aentry.CanChangePermissions, aentry.CanCreateSubObjectes, aentry.CanChangeSettings));
				return true;
			}
			return false;
		}

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// Only export is implemented, so deserializing an ACL through XmlSerializer throws
			// here.
			throw new NotSupportedException();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("ACL");
			writer.WriteAttributeString("Id", Id.GetValueOrDefault().ToString());
			writer.WriteAttributeString("ObjectTypeId", ObjectTypeId.ToString());
			writer.WriteAttributeString("DateModified", DateModified.ToString());
			foreach (ACLEntry entry in Entries)
			{
				entry.Export(writer);
			}
			writer.WriteFullEndElement();
		}
	}
}
