/*
 * Brings an AgentDbContext's SQLite database up to schema version 3 by running SQL scripts kept as
 * string resources. It reads the highest recorded version and collects one script per version
 * step. It then copies the file to a backup and runs the scripts together with the version-row
 * update in one transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Evvitor.Agent.DAL.Model;

namespace Evvitor.Agent.DAL
{
    public class DatabaseUpdater
    {
        /// <summary>
        /// Builds the resource name for one step, e.g. {0}=1 and {1}=2 give
        /// "EvvitorDatabaseUpdateFromVersion1To2".
        /// </summary>
        private const string EvvitorDatabaseUpdateTemplate = "EvvitorDatabaseUpdateFromVersion{0}To{1}";
        private const int EvvitorDatabaseVersion = 3;

        public DatabaseUpdater()
        {
        }

        public int? GetEvvitorDatabaseVersion(AgentDbContext dbContext)
        {
            try
            {
                // Both an empty table and any exception raised by the query yield null.
                return dbContext.DatabaseVersions.OrderByDescending(v => v.Version).FirstOrDefault()?.Version;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool UpdateEvvitorDatabaseIfNecessary(AgentDbContext dbContext)
        {
            var databaseVersion = this.GetEvvitorDatabaseVersion(dbContext);

            // A null version is treated as version 1, so every step from 1 up to
            // EvvitorDatabaseVersion is applied.
            if (databaseVersion == EvvitorDatabaseVersion)
                return true;   // up to date
            else if (databaseVersion == null)
                databaseVersion = 1;

            // From version 1 this collects the 1To2 and 2To3 scripts, and from version 2 only
            // 2To3. A recorded version above 3 gives an empty list, so the method returns false.
            var queries = GetUpdateQueries(databaseVersion.Value, EvvitorDatabaseVersion, EvvitorDatabaseUpdateTemplate);
            if (queries.Count == 0)
                return false;

            // The backup is made before any change, so a failed update still leaves a copy of the
            // file as it was.
            this.BackupFile(dbContext.FileName);

            using (IDbContextTransaction transaction = dbContext.Database.BeginTransaction())
            {
                try
                {
                    foreach (var query in queries)
                    {
                        dbContext.Database.ExecuteSqlRaw(query);
                    }
                    var now = DateTime.Now;
                    var dbName = Path.GetFileNameWithoutExtension(dbContext.FileName);
                    // The version row is keyed by the file name without extension, e.g. a path
                    // ending in agent.db gives "agent".
                    var versionEntity = dbContext.DatabaseVersions.FirstOrDefault(v => v.Name == dbName);

                    if (versionEntity == null)
                    {
                        versionEntity = new DatabaseVersion(){Name = dbName, Version = EvvitorDatabaseVersion,DateCreated = now, DateModified = now};
                        dbContext.DatabaseVersions.Add(versionEntity);
                    }
                    else
                    {
                        versionEntity.Version = EvvitorDatabaseVersion;
                        versionEntity.DateModified = now;
                    }
                    dbContext.SaveChanges();
                    transaction.Commit();
                    return true;
                }
                catch(Exception)
                {
                    // Rolling back undoes the scripts and the version row; rethrowing hands the
                    // failure to the caller, and the backup file stays in place.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        private List<string> GetUpdateQueries(int version, int targetVersion, string resourceTemplate)
        {
            var result = new List<string>();
            for (var i = version; i < targetVersion; i++)
            {
                var resourceName = string.Format(resourceTemplate, i, i + 1);
                // A missing or empty resource is skipped, so a gap in the chain does not stop the
                // steps after it.
                var query = Evvitor.Agent.Properties.Resources.ResourceManager.GetString(resourceName);
                if (!string.IsNullOrEmpty(query))
                    result.Add(query);
            }

            return result;
        }
        
        private void BackupFile(string path)
        {
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(path);
            string directory = Path.GetDirectoryName(path);
            // The backup sits next to the original with a timestamp to the second. File.Copy
            // without overwrite throws if a backup of that name already exists.
            string backupFileName = $"{fileNameWithoutExt}_{DateTime.Now.ToString("yyyyMMddHHmmss")}.bak";
            string backupFilePath = Path.Combine(directory, backupFileName);

            // Copy the original file to the new backup file path
            File.Copy(path, backupFilePath);
        }
    }
}
