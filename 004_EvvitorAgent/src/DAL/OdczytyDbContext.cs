/*
 * EF Core context over a SQLite file named at construction, mapping only OdczytSterownika to the
 * OdczytySterownika table with Id as key. It adds non-unique indexes on Data and IsSentToServer
 * for filtering and ordering on them. DataOdczytu gets no column.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Evvitor.Agent.DAL.Model;

namespace Evvitor.Agent.DAL
{
    internal class OdczytyDbContext : DbContext
    {
        public string FileName { get; private set; }

        internal OdczytyDbContext(string fileName)
        {
            FileName = fileName;
        }

        public DbSet<OdczytSterownika> OdczytySterownika { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Filename={FileName}", options => { options.MigrationsAssembly(Assembly.GetExecutingAssembly().FullName); });
            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<OdczytSterownika>(entity =>
            {
                entity.ToTable("OdczytySterownika");
                entity.HasKey(e => e.Id);
                entity.HasIndex(e => e.Data).IsUnique(false);
                entity.HasIndex(e => e.IsSentToServer).IsUnique(false);
                // Because DataOdczytu is ignored, queries cannot filter or sort on it in SQL.
                entity.Ignore(e => e.DataOdczytu);
            });

            base.OnModelCreating(modelBuilder);
        }
    }
}
