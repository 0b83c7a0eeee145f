/*
 * Loads and saves access control lists in SQL Server. On read, dbo.GetACLs returns rows ordered by
 * ACL id with one row per role entry, and GetACLs folds each run of rows that share an id into one
 * ACL through GetACLFromDataTable. On save, an ACL's entries are flattened into a table-valued
 * parameter for dbo.ACLEdit, and a newly assigned id is copied back when the returned status says
 * the ACL is new.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.ACLs
{
	public class ACLDAL : UniformDatabaseAccess<ACLDALBase>
	{
	}

	public class ACLDALBase : DatabaseAccess
	{
		private const string At = "@";

		/// <summary>
		/// Column names shared by the dbo.GetACLs result set and the entries table sent on save.
		/// </summary>
		public const string ACL_Id = "ACL_Id";

		public const string ACL_ObjectId = "ACL_ObjectId";

		public const string ACL_ObjectTypeId = "ACL_ObjectTypeId";

		public const string ACL_Modified = "ACL_Modified";

		public const string ACL_Version = "ACL_Version";

		public const string ACL_ModifiedBy = "ACL_ModifiedBy";

		public const string USR_UserId = "USR_UserId";

		public const string URO_UserRoleId = "URO_UserRoleId";

		public const string ACL_CanAccess = "ACL_CanAccess";

		public const string ACL_CanWrite = "ACL_CanWrite";

		public const string ACL_CanDelete = "ACL_CanDelete";

		public const string ACL_CanChangePermissions = "ACL_CanChangePermissions";

		public const string ACL_CanCreateSubObjects = "ACL_CanCreateSubObjects";

		public const string ACL_CanChangeSettings = "ACL_CanChangeSettings";

		internal DataTable GetACL(DateTime? lastReadDate)
		{
			return GetDataTable("SELECT * FROM dbo.GetACLs(@date) ORDER BY ACL_Id", false, new SqlParameter("@date", lastReadDate.HasValue ? (object)lastReadDate.Value : ((object)DBNull.Value)));
		}

		internal int SaveACL(ref Guid id, int objectId, byte objectTypeId, int userId, DataTable entries)
		{
			SqlParameter idParam = new SqlParameter("@ACL_Id", SqlDbType.UniqueIdentifier)
			{
				Direction = ParameterDirection.InputOutput
			};
			// Guid.Empty stands for an unsaved ACL and is sent as NULL. The parameter is
			// input-output so the procedure can hand back the id it creates.
			if (id != Guid.Empty)
			{
				idParam.Value = id;
			}
			else
			{
				idParam.Value = DBNull.Value;
			}
			SqlParameter returnValueParam = new SqlParameter
			{
				Direction = ParameterDirection.ReturnValue
			};
			SqlParameter entriesParam = new SqlParameter("@ACLEntries", SqlDbType.Structured);
			entriesParam.Value = entries;
			ExecuteStoredProcedure("dbo.ACLEdit", cmd => cmd.ExecuteNonQuery(), idParam, new SqlParameter("@ACL_ObjectId", objectId), new SqlParameter("@ACL_ObjectTypeId", objectTypeId), new SqlParameter("@USR_UserId", userId), entriesParam, returnValueParam);
			// The caller's id is overwritten only when the procedure returns a non-null value; the
			// return code becomes ACLSaveStatus in the public overload.
			if (idParam.Value != null && !idParam.Value.Equals(DBNull.Value))
			{
				id = (Guid)idParam.Value!;
			}
			return (int)returnValueParam.Value!;
		}

		internal void DeleteACL(Guid id)
		{
			ExecuteStoredProcedure("dbo.ACLDelete", cmd => cmd.ExecuteNonQuery(), new SqlParameter("@ACL_Id", id));
		}

		public void GetACLs(DateTime? dTime, Dictionary<Guid, ACL> acls)
		{
			DataTable dt = GetACL(dTime);
			int i = 0;
			// The helper leaves i on the last row it consumed, so the i++ below steps onto the
			// first row of the next ACL. An ACL already in the dictionary is replaced by the one
			// just read.
			while (i < dt.Rows.Count)
			{
				ACL Acl = GetACLFromDataTable(dt, ref i);
				if (acls.ContainsKey(Acl.Id!.Value))
				{
					acls[Acl.Id!.Value] = Acl!;
				}
				else
				{
					acls.Add(Acl.Id!.Value, Acl!);
				}
				i++;
			}
		}

		public ACLSaveStatus SaveACL(ACL acl)
		{
			Guid id = ((!acl.Id.HasValue) ? Guid.Empty : acl.Id!.Value);
			ACLSaveStatus status = (ACLSaveStatus)SaveACL(ref id, acl.ObjectId, acl.ObjectTypeId, acl.UserId, GetEntriesTable(acl));
			if (status == ACLSaveStatus.NewACL)
			{
				acl.Id = id;
			}
			return status;
		}

		/// <summary>
		/// Reads the header fields from the row at index, then walks forward adding one entry per
		/// row while the id stays the same. On exit, index points at the last row of this ACL: for
		/// rows A,A,B starting at 0, it reads rows 0 and 1, meets B at row 2 and steps back to 1. A
		/// row with a null role id stops the walk at that row without adding an entry, and reaching
		/// the end leaves index equal to the row count.
		/// </summary>
		private ACL GetACLFromDataTable(DataTable dt, ref int index)
		{
			Guid _id = (Guid)dt.Rows[index][ACL_Id];
			ACL tiAcl = new ACL(_id, (int)dt.Rows[index][ACL_ObjectId], (byte)dt.Rows[index][ACL_ObjectTypeId], (DateTime)dt.Rows[index][ACL_Modified], (int)dt.Rows[index][ACL_Version], dt.Rows[index][ACL_ModifiedBy].ToString(), (int)dt.Rows[index][USR_UserId]);
			while (index < dt.Rows.Count)
			{
				if ((Guid)dt.Rows[index][ACL_Id] == _id)
				{
					if (!dt.Rows[index].IsNull(URO_UserRoleId))
					{
						ACLEntry AEntry = new ACLEntry(tiAcl, (int)dt.Rows[index][URO_UserRoleId], new ACLSecurityState((byte)dt.Rows[index][ACL_CanAccess]), new ACLSecurityState((byte)dt.Rows[index][ACL_CanWrite]), new ACLSecurityState((byte)dt.Rows[index][ACL_CanDelete]), new ACLSecurityState((byte)dt.Rows[index][ACL_CanChangePermissions]), new ACLSecurityState((byte)dt.Rows[index][ACL_CanCreateSubObjects]), new ACLSecurityState((byte)dt.Rows[index][ACL_CanChangeSettings]));
						tiAcl.Entries.Add(AEntry);
					}
					else
					{
						break;
					}
				}
				else
				{
					index--;
					break;
				}
				index++;
			}
			return tiAcl;
		}

		private DataTable GetEmptyEntriesTable()
		{
			// Columns are added without a type, so each is a string column. A table-valued
			// parameter is matched by column position, so this order has to follow the table type
			// that dbo.ACLEdit expects.
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add(URO_UserRoleId);
			dataTable.Columns.Add(ACL_CanAccess);
			dataTable.Columns.Add(ACL_CanWrite);
			dataTable.Columns.Add(ACL_CanDelete);
			dataTable.Columns.Add(ACL_CanChangePermissions);
			dataTable.Columns.Add(ACL_CanCreateSubObjects);
			dataTable.Columns.Add(ACL_CanChangeSettings);
			return dataTable;
		}

		private DataTable GetEntriesTable(ACL acl)
		{
			DataTable dataTable = GetEmptyEntriesTable();
			foreach (ACLEntry entry in acl.Entries)
			{
				DataRow dataRow = dataTable.NewRow();
				dataRow[URO_UserRoleId] = entry.UserRoleId;
				dataRow[ACL_CanAccess] = (byte)entry.CanAccess;
				dataRow[ACL_CanWrite] = (byte)entry.CanWrite;
				dataRow[ACL_CanDelete] = (byte)entry.CanDelete;
				dataRow[ACL_CanChangePermissions] = (byte)entry.CanChangePermissions;
				dataRow[ACL_CanCreateSubObjects] = (byte)entry.CanCreateSubObjectes;
				dataRow[ACL_CanChangeSettings] = (byte)entry.CanChangeSettings;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}
	}
}
