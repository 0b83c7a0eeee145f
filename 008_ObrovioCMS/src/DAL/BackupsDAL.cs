/*
 * Backs up the database that GetSqlConnection connects to and reads that backup history from msdb.
 * Each method opens its own connection, and the first two take the database name from it.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;

using Obrovio.Common.DAL;
using Obrovio.CMS;

namespace Obrovio.CMS.DAL {
  internal class BackupsDAL : UniformDatabaseAccess<BackupsDAL> {
    public void CreateBackup(DateTime date, string name, string description) {
      using (SqlConnection conn = GetSqlConnection()) {
        conn.Open();
        string dbName = conn.Database;
        // The name joins the database name, the date as yyyyMMdd and the 24-hour time to the
        // second, separated by underscores. It has no folder, so the server chooses where the file
        // is written.
        string fileName = string.Format("{0}_{1}.bak", dbName, date.ToString("yyyyMMdd_HHmmss"));

        // Two calls with the same date to the second produce the same file name, and without INIT
        // the server appends another backup set to that file.
        SqlCommand cmd = new SqlCommand("BACKUP DATABASE @DbName TO DISK = @FileName WITH NAME = @Name, DESCRIPTION = @Description", conn);
        cmd.Parameters.Add(new SqlParameter("@DbName", dbName));
        cmd.Parameters.Add(new SqlParameter("@FileName", fileName));
        cmd.Parameters.Add(new SqlParameter("@Name", name));
        cmd.Parameters.Add(new SqlParameter("@Description", description));

        cmd.ExecuteNonQuery();
      }
    }


    public DataTable GetBackups() {
      using (SqlConnection conn = GetSqlConnection()) {
        conn.Open();
        string dbName = conn.Database;
        // The NOT EXISTS filter keeps only the newest backup set of each media set, so a file
        // holding backups started at 10:00 and 11:00 gives just the 11:00 row.
        SqlCommand cmd = new SqlCommand(@"SELECT bs.backup_set_id, bs.backup_start_date, bs.type, msdb.dbo.backupmediafamily.physical_device_name, bs.name, bs.description FROM msdb.dbo.backupmediafamily 
                                               INNER JOIN msdb.dbo.backupset bs ON msdb.dbo.backupmediafamily.media_set_id = bs.media_set_id 
                                               WHERE bs.database_name = @DbName
                                               AND NOT EXISTS (SELECT * FROM msdb.dbo.backupset WHERE backup_start_date > bs.backup_start_date AND media_set_id = bs.media_set_id)
                                               ORDER BY bs.backup_start_date desc", conn);
        cmd.Parameters.Add(new SqlParameter("@DbName", dbName));
        DataTable backupsTable = new DataTable();
        using (SqlDataReader dr = cmd.ExecuteReader())
          backupsTable.Load(dr);

        return backupsTable;
      }
    }


    public string GetBackupSetPhysicalPath(int backupSetId) {
      DataRow backupRow = GetSingleRow(@"SELECT physical_device_name FROM msdb.dbo.backupmediafamily INNER JOIN msdb.dbo.backupset bs ON msdb.dbo.backupmediafamily.media_set_id = bs.media_set_id WHERE bs.backup_set_id = @BackupSetId", false,
        new SqlParameter("@BackupSetId", backupSetId)
        );
      // The result is null both when no backup set has that id and when its device name is NULL.
      if (backupRow != null) {
        return backupRow.IsNull("physical_device_name") ? null : Convert.ToString(backupRow["physical_device_name"]);
      }
      else
        return null;
    }
  }
}
