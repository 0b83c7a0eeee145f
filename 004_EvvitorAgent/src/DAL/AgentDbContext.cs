/*
 * Describes the agent's local SQLite database for Entity Framework Core. Each instance is bound to
 * one database file, named when it is constructed. It exposes one table set per stored entity and
 * fixes each table's name, primary key and secondary indexes in the model. There is no constructor
 * that takes options, so OnConfiguring is the only place the connection is set up.
 */
using Evvitor.Agent.DAL.Model;
using Microsoft.EntityFrameworkCore;
using System.Reflection;

namespace Evvitor.Agent.DAL
{
    public class AgentDbContext : DbContext
    {
        /// <summary>
        /// OnConfiguring reads this to build the connection string; the private setter keeps an
        /// instance tied to the file it was created with.
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Internal, so code outside this assembly cannot construct a context directly.
        /// </summary>
        internal AgentDbContext(string fileName)
        {
            FileName = fileName;
        }
        /// <summary>
        /// Each DbSet also registers its entity with the model; OnModelCreating then pins the table
        /// names explicitly.
        /// </summary>
        public DbSet<AlarmWyliczony> Alarmy { get; set; }
        public DbSet<UstawieniaAgenta> UstawieniaAgenta { get; set; }
        public DbSet<UstawieniaAlarmówInnych> UstawieniaAlarmówInnych { get; set; }
        public DbSet<UstawieniaAlarmówObumarcia> UstawieniaAlarmówObumarcia { get; set; }
        public DbSet<UstawieniaAlarmówZamknięcia> UstawieniaAlarmówZamknięcia { get; set; }
        public DbSet<UstawieniaMałże> UstawieniaMałże { get; set; }
        public DbSet<StanMalzy> StanMalzy { get; set; }
        public DbSet<StanAlarmu> StanAlarmu { get; set; }
        public DbSet<Zdarzenie> Zdarzenia { get; set; }
        public DbSet<UstawieniaPowiadomień> UstawieniaPowiadomień { get; set; }
        public DbSet<DatabaseVersion> DatabaseVersions { get; set; }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // For a FileName of data.db this yields Filename=data.db, and EF looks for migrations
            // in the assembly that holds this context.
            optionsBuilder
                .UseSqlite($"Filename={FileName}", options =>
                    options.MigrationsAssembly(Assembly.GetExecutingAssembly().FullName));
            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Setting table names explicitly means renaming a DbSet property leaves the schema
            // unchanged.
            modelBuilder.Entity<AlarmWyliczony>().ToTable("Alarmy");
            modelBuilder.Entity<AlarmWyliczony>(entity =>
            {
                entity.HasKey(e => e.Id);
                // Both indexes are non-unique, since many alarms can share a date or a sent flag;
                // they serve lookups by alarm date and by whether a row has reached the server.
                entity.HasIndex(e => e.DataAlarmu).IsUnique(false);
                entity.HasIndex(e => e.IsSentToServer).IsUnique(false);
            });


            modelBuilder.Entity<UstawieniaAgenta>().ToTable("UstawieniaAgenta");
            modelBuilder.Entity<UstawieniaAgenta>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.HasIndex(e => e.DataModyfikacji).IsUnique(false);
            });

            modelBuilder.Entity<UstawieniaAlarmówInnych>().ToTable("UstawieniaAlarmówInnych");
            modelBuilder.Entity<UstawieniaAlarmówInnych>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.HasIndex(e => e.DataModyfikacji).IsUnique(false);
            });

            modelBuilder.Entity<UstawieniaAlarmówObumarcia>().ToTable("UstawieniaAlarmówObumarcia");
            modelBuilder.Entity<UstawieniaAlarmówObumarcia>(entity =>
            {
                // Keyed by Stopien rather than an Id, so the table holds at most one row per
                // Stopien value, and adding a second row with the same value conflicts.
                entity.HasKey(e => e.Stopien);
                entity.HasIndex(e => e.DataModyfikacji).IsUnique(false);
            });

            modelBuilder.Entity<UstawieniaAlarmówZamknięcia>().ToTable("UstawieniaAlarmówZamknięcia");
            modelBuilder.Entity<UstawieniaAlarmówZamknięcia>(entity =>
            {
                // Same scheme as the death-alarm settings: one row per Stopien value.
                entity.HasKey(e => e.Stopien);
                entity.HasIndex(e => e.DataModyfikacji).IsUnique(false);
            });

            modelBuilder.Entity<StanMalzy>().ToTable("StanMalzy");
            modelBuilder.Entity<StanMalzy>(entity =>
            {
                // Keyed by IndexKanalu, so there is at most one state row per channel index.
                entity.HasKey(e => e.IndexKanalu);
            });
            modelBuilder.Entity<StanAlarmu>().ToTable("StanAlarmu");
            modelBuilder.Entity<StanAlarmu>(entity =>
            {
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<Zdarzenie>().ToTable("Zdarzenia");
            modelBuilder.Entity<Zdarzenie>(entity =>
            {
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<UstawieniaMałże>().ToTable("UstawieniaMałże");
            modelBuilder.Entity<UstawieniaMałże>(entity =>
            {
                entity.HasKey(e => e.Id);
                entity.HasIndex(e => e.DataModyfikacji).IsUnique(false);
            });


            modelBuilder.Entity<UstawieniaPowiadomień>().ToTable("UstawieniaPowiadomień");
            modelBuilder.Entity<UstawieniaPowiadomień>(entity =>
            {
                entity.HasKey(e => e.Id);
            });

            modelBuilder.Entity<DatabaseVersion>().ToTable("DatabaseVersions");
            modelBuilder.Entity<DatabaseVersion>(entity =>
            {
                // Version rows are keyed by Name, so each name has one row.
                entity.HasKey(e => e.Name);
            });
            base.OnModelCreating(modelBuilder);
        }
    }
}
