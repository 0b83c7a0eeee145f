/*
 * Entity Framework Core context over a SQLite file whose path is given to the constructor and
 * turned into the connection string in OnConfiguring, so every instance built with the same name
 * opens the same file. OnModelCreating maps six audit entity types to their tables and sets their
 * keys. It also ties each Audit row to its source, server, user, URL and event-code lookup rows
 * through foreign keys that sit on Audit.
 */
using System.Data.Common;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Evvitor.Agent.DAL.Model;

namespace Evvitor.Agent.DAL
{
    internal class AuditsDbContext : DbContext
    {
        public string FileName { get; private set; }

        /// <summary>
        /// FileName has to be set here because EF Core calls OnConfiguring lazily on first use of
        /// the context, and that method reads it to build the connection string.
        /// </summary>
        internal AuditsDbContext(string fileName):base()
        {
            FileName = fileName;
        }

        public DbSet<Audit> Audits { get; set; }
        public DbSet<AuditSource> Audits_Sources { get; set; }
        public DbSet<AuditSourceEventCode> Audits_Sources_EventCodes { get; set; }
        public DbSet<AuditServer> Audits_Servers { get; set; }
        public DbSet<AuditUser> Audits_Users { get; set; }
        public DbSet<AuditUrl> Audits_Urls { get; set; }
        
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Migrations are looked up in the assembly that holds this context.
            optionsBuilder.UseSqlite($"Filename={FileName}", options => { options.MigrationsAssembly(Assembly.GetExecutingAssembly().FullName); });
            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AuditServer>(entity => { entity.ToTable("Audits_Servers"); });

            // A second Entity call for the same type adds to the same entity configuration, so
            // AuditServer ends up with both the table name above and this key.
            modelBuilder.Entity<AuditServer>(entity =>
            {
                entity.HasKey(e => e.ServerId);
            });

            modelBuilder.Entity<AuditSource>(entity => { entity.ToTable("Audits_Sources"); });

            modelBuilder.Entity<AuditSource>(entity =>
            {
                entity.HasKey(e => e.SourceId);
            });

            modelBuilder.Entity<AuditSourceEventCode>(entity =>
            {
                entity.ToTable("Audits_Sources_EventCodes");
                entity.HasKey(e => e.AuditSourceCodeId);
            });

            modelBuilder.Entity<AuditUser>(entity =>
            {
                entity.ToTable("Audits_Users");
                entity.HasKey(e => e.UserId);
            });

            modelBuilder.Entity<AuditUrl>(entity =>
            {
                entity.ToTable("Audits_Urls");
                entity.HasKey(e => e.UrlId);
            });

            modelBuilder.Entity<Audit>(entity =>
            {
                entity.ToTable("Audits");
                entity.HasKey(e => e.EntryID);
                // The non-unique index on EventDate backs the newest-first ordering used for
                // paging in AuditsDbDAL.GetAllEvents.
                entity.HasIndex(e => e.EventDate).IsUnique(false);

                // AuditSourceName gets no column; it is neither stored nor usable in SQL filters.
                entity.Ignore(e => e.AuditSourceName);

                // WithMany() has no navigation back, so the lookup entities carry no list of their
                // audits.
                entity.HasOne(e => e.Source).WithMany().HasForeignKey(e => e.SourceID);
                entity.HasOne(e => e.Server).WithMany().HasForeignKey(e => e.ServerID);
                entity.HasOne(e => e.User).WithMany().HasForeignKey(e => e.UserID);
                entity.HasOne(e => e.Url).WithMany().HasForeignKey(e => e.UrlID);
                entity.HasOne(e => e.EventCode).WithMany().HasForeignKey(e => e.EventCodeID);
            });

            base.OnModelCreating(modelBuilder);
        }
    }
}
