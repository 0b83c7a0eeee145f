/*
 * Stores and reads the agent's local data (alarms, events, channel and alarm state, and several
 * settings tables) in one SQLite file, opening a new AgentDbContext for every call and disposing
 * it before returning. The constructor must run before any other method. It creates and seeds the
 * file when EnsureCreated builds the schema, deletes and rebuilds a file whose settings table
 * cannot be queried, and otherwise passes the context to DatabaseUpdater. Reads return arrays or
 * single rows that no context tracks any more. Writes either attach a passed entity or copy a
 * model object into the matching stored row, found by a key such as channel, level or kind and
 * level, and report whether SaveChanges wrote at least one row.
 */
using Microsoft.EntityFrameworkCore;
using Evvitor.Agent.Alarms;
using Evvitor.Agent.State;
using Evvitor.Enums;
using Evvitor.Model;
using System.IO;
using System.Linq.Expressions;

namespace Evvitor.Agent.DAL
{
    using Evvitor.Agent.DAL.Model;

    /// <summary>
    /// The only state held between calls is the file path and the creation flag. An entity returned
    /// by a read is detached, so changing it does nothing until it is passed back to a Save method
    /// that attaches it or copies it into a tracked row.
    /// </summary>
    public class AgentDbDAL
    {
        /// <summary>
        /// Setup runs in three steps in a fixed order. It ensures the schema exists, then probes
        /// for an old layout, then either rebuilds the file or runs the updater. Running the probe
        /// after EnsureCreated means a file created here passes the probe, because its tables were
        /// just made.
        /// </summary>
        public AgentDbDAL(string fileName)
        {
            FileName = fileName;

            bool oldVersionDb = false;

            using (var dbx = new AgentDbContext(FileName))
            {
                // On a new or empty file this builds the schema and writes the seed rows. On an
                // existing file it leaves the data untouched.
                TestIfDbExists(dbx);

                // The first context is disposed at the end of this block, before the file may be
                // deleted below.
                oldVersionDb = TestIfCorrectVersion(dbx);
            }

            // Old layout: the whole file is deleted, so every stored alarm, event and setting is
            // lost, and it is rebuilt with the same seed. DatabaseUpdater is not called on this
            // path, and DatabaseCreatedAtStart ends up holding the result of the second
            // TestIfDbExists call.
            if(oldVersionDb) 
            {
                File.Delete(FileName);

                using (var dbx = new AgentDbContext(FileName))
                {
                    TestIfDbExists(dbx);
                }
            }
            else
            {
                bool success = false;

                using (var dbx = new AgentDbContext(FileName))
                {
                    //sprawdź czy sterowanie wersją bazy jest w bazie, aktualizacja
                    success = new DatabaseUpdater().UpdateEvvitorDatabaseIfNecessary(dbx);
                }

                // A false result from the updater stops construction, so no instance exists for a
                // database that could not be updated.
                if (!success)
                {
                    throw new Exception("Błąd podczas aktualizacji bazy danych Agenta.");
                }
            }            
        }

        /// <summary>
        /// Returns EnsureCreated's result and seeds only when that result is true, so seeding
        /// happens once per newly built file. All seed rows are written by a single SaveChanges at
        /// the end.
        /// </summary>
        private bool TestIfDbExists(AgentDbContext dbx)
        {
            // EnsureCreated returns true only when it built the schema. It returns false for an
            // existing database, which skips the whole seed block.
            bool createSuccess = dbx.Database.EnsureCreated();

            // The property is overwritten on every call, so a later call decides its final value.
            DatabaseCreatedAtStart = createSuccess;

            if (createSuccess)
            {
                dbx.SaveChanges();

                // On a freshly built schema the table is normally empty. An existing row is reused
                // rather than duplicated, and the defaults below are written over it.
                var ustawieniaAgenta = dbx.UstawieniaAgenta.FirstOrDefault();
                if (ustawieniaAgenta == null)
                {
                    ustawieniaAgenta = new UstawieniaAgenta();
                    dbx.UstawieniaAgenta.Add(ustawieniaAgenta);
                }
                ustawieniaAgenta.TrybPracyCloud = true;//musi domyślnie być true - ze względu na użycie komendy CopyDatabaseFromServer
                ustawieniaAgenta.CzasTrwaniaAutokalibracjiWGodzinach = 168;
                ustawieniaAgenta.PrógOdpięciaKanałówMałżowych = 140;
                ustawieniaAgenta.DataModyfikacji = DateTime.Now;
                ustawieniaAgenta.HasłoLokalne = Helper.Hash256ToHexadecimalFormat("Abcd1234");


                // Same reuse-or-add pattern. Only the modification date is set, so every other
                // column keeps its default.
                var ustawieniaAlarmówInnych = dbx.UstawieniaAlarmówInnych.FirstOrDefault();
                if (ustawieniaAlarmówInnych == null)
                {
                    ustawieniaAlarmówInnych = new UstawieniaAlarmówInnych();
                    dbx.UstawieniaAlarmówInnych.Add(ustawieniaAlarmówInnych);
                }
                ustawieniaAlarmówInnych.DataModyfikacji = DateTime.Now;

                // Sprawdzenie czy w bazie sa wypelnione ustawienia
                var ustawieniaAlarmówObumarciaNotEmpty = dbx.UstawieniaAlarmówObumarcia.Any();
                // The emptiness checks run once, before the loop. When a table has no rows, the
                // per-level lookup is skipped. Rows added inside the loop are not saved yet, so a
                // lookup would not find them anyway.
                var ustawieniaAlarmówZamknięciaNotEmpty = dbx.UstawieniaAlarmówZamknięcia.Any();

                // Reading Enum.GetValues as byte unboxes each value, which works only when
                // StopieńAlarmu has byte as its underlying type. One row per enum value is ensured
                // in each of the two tables, so an enum with three values gives three rows in
                // each.
                foreach (byte stopien in Enum.GetValues(typeof(StopieńAlarmu)))
                {
                    //Uzupełnienie ustawień alarmów obumarcia
                    UstawieniaAlarmówObumarcia? ustawienia = null;
                    if (ustawieniaAlarmówObumarciaNotEmpty)
                        ustawienia = dbx.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopien == stopien);

                    if (ustawienia == null)
                    {
                        ustawienia = new UstawieniaAlarmówObumarcia();
                        dbx.UstawieniaAlarmówObumarcia.Add(ustawienia);
                    }
                    // Stopien is also assigned on rows found by the lookup, which leaves a found
                    // row's value unchanged.
                    ustawienia.Stopien = stopien;
                    ustawienia.DataModyfikacji = DateTime.Now;

                    //Uzupełnienie ustawień alarmów zamknięcia
                    UstawieniaAlarmówZamknięcia? ustawieniaZamknięcia = null;
                    if (ustawieniaAlarmówZamknięciaNotEmpty)
                        ustawieniaZamknięcia = dbx.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopien == stopien);

                    if (ustawieniaZamknięcia == null)
                    {
                        ustawieniaZamknięcia = new UstawieniaAlarmówZamknięcia();
                        dbx.UstawieniaAlarmówZamknięcia.Add(ustawieniaZamknięcia);
                    }
                    ustawieniaZamknięcia.Stopien = stopien;
                    ustawieniaZamknięcia.DataModyfikacji = DateTime.Now;
                }

                //Dodajemy wpis o wersji bazy danych
                var currentDate = DateTime.Now;
                // The version row takes its name from the file name without its extension, so
                // "agent.db" becomes "agent". Version is written as 3, and both dates are set to
                // one shared timestamp.
                var dbName = Path.GetFileNameWithoutExtension(dbx.FileName);
                var dbVersion = new DatabaseVersion()
                {
                    Name = dbName,
                    Version = 3,
                    DateCreated = currentDate,
                    DateModified = currentDate
                };
                dbx.DatabaseVersions.Add(dbVersion);

                dbx.SaveChanges();
            }

            return createSuccess;
        }

        /// <summary>
        /// Returns true to mean "old layout". The probe succeeds or fails on whether the
        /// UstawieniaAgenta table can be queried at all.
        /// </summary>
        private bool TestIfCorrectVersion(AgentDbContext dbx)
        {
            //test czy jesteśmy w stanie odwołać się do nowej tabeli, jak nie to 
            //znaczy że baza danych jest o starszej wersji

            try
            {
                // FirstOrDefault forces the SQL to run. The row itself is discarded, and only
                // whether the query throws matters.
                var ustawieniaAgenta = dbx.UstawieniaAgenta.OrderByDescending(ua => ua.Id).FirstOrDefault();

                return false;
            }
            catch (Microsoft.Data.Sqlite.SqliteException)// nie istnieje tabela, stara wersja bazy danych
            {
                // Only SqliteException counts as an old layout. Any other exception propagates out
                // of the constructor.
                return true;
            }
        }

        public string FileName { get; private set; }
        /// <summary>
        /// True when the last TestIfDbExists call built the schema and wrote the seed rows.
        /// </summary>
        public bool DatabaseCreatedAtStart { get; private set; }

        //alarmy - czytanie
        public AlarmWyliczony[] Alarm_GetForListPage(string sortProperty, string sortDirection, int pageSize, int pageNumber)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // The page is taken newest first by Id. With pageSize 20 and pageNumber 3, it
                // skips 40 and takes 20. A pageNumber of 0 or 1 skips nothing. The two sort
                // parameters are not read.
                return dbx.Alarmy
                    .OrderByDescending(a => a.Id)
                    .Skip(pageNumber > 1 ? (pageNumber - 1) * pageSize : 0)
                    .Take(pageSize)
                    .ToArray();
            }
        }

        public AlarmWyliczony[] Alarm_GetFromPeriod(DateTime? startDate, DateTime? endDate)
        {
            // A missing bound is replaced by the extreme DateTime value, so a null start and end
            // returns every alarm. Both bounds are inclusive: a start of 10:00 matches an alarm
            // that began exactly at 10:00.
            if (startDate == null)
                startDate = DateTime.MinValue;
            if (endDate == null)
                endDate = DateTime.MaxValue;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Alarmy
                    .Where(a => a.DataRozpoczęcia >= startDate && a.DataRozpoczęcia <= endDate)
                    .ToArray();
            }
        }

        public AlarmWyliczony[] Alarm_GetUnsent()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Returns every unsent alarm in a single query, with no limit and no ordering.
                return dbx.Alarmy.Where(a => a.IsSentToServer == false).ToArray();
            }
        }

        public AlarmWyliczony[] Alarmy_GetUnsent(int take, long lastKnownId)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Keyset paging: the caller passes the largest Id from the previous batch. With
                // take 50 and lastKnownId 120, it returns up to 50 unsent alarms with Id 121 and
                // up, in ascending order. Passing 0 starts from the beginning, because Id > 0 is
                // always checked.
                return dbx.Alarmy.Where(a => a.IsSentToServer == false && a.Id > lastKnownId).OrderBy(a => a.Id).Take(take).ToArray();
            }
        }

        public AlarmWyliczony Alarm_GetLatestActiveByRodzajAndStopień(RodzajAlarmu rodzajAlarmu, byte? stopieńAlarmu)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Among active alarms of the given kind and level, the one with the highest Id is
                // returned, or null if none exists. Under EF Core's default null semantics, a null
                // stopieńAlarmu matches rows whose StopienAlarmu is null.
                return dbx.Alarmy.Where(a => 
                a.StanAlarmu == true &&
                a.RodzajAlarmu == rodzajAlarmu &&
                a.StopienAlarmu == stopieńAlarmu).OrderByDescending(a => a.Id).FirstOrDefault();
            }
        }

        public int Alarmy_GetUnsentCount()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // The count is computed in the database, with the same filter as Alarm_GetUnsent.
                return dbx.Alarmy.Where(a => a.IsSentToServer == false).Count();
            }
        }

        public int Alarmy_GetCount()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Alarmy.Count();
            }
        }

        //alarmy - zapis
        public bool Alarm_Save(AlarmWyliczony alarmWyliczony)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // An Id above zero is treated as a row that already exists. Zero or a negative Id
                // inserts a new row.
                if (alarmWyliczony.Id > 0)
                {
                    // Any update clears the sent flag, so the changed alarm shows up again in the
                    // unsent queries and is sent once more.
                    alarmWyliczony.IsSentToServer = false;

                    dbx.Alarmy.Attach(alarmWyliczony);
                    // Marking the entity Modified writes every column from the passed object,
                    // including columns the caller did not touch.
                    dbx.Entry(alarmWyliczony).State = EntityState.Modified;
                }
                else
                {
                    dbx.Alarmy.Add(alarmWyliczony);
                }

                result = dbx.SaveChanges();
            }

            // The result is true only when SaveChanges reports at least one affected row.
            return result > 0;
        }

        public bool AlarmStan_Save(long alarmId)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // A stub with only the Id set is attached as unchanged. Setting the flag after
                // Attach makes the change tracker mark just that one property, so the UPDATE
                // writes only the sent flag. If the flag were set before Attach, it would be taken
                // as the original value and nothing would be saved.
                AlarmWyliczony alarmWyliczony = new AlarmWyliczony();
                alarmWyliczony.Id = alarmId;

                dbx.Alarmy.Attach(alarmWyliczony);
                alarmWyliczony.IsSentToServer = true;

                // When no row has this Id, the update affects zero rows and EF Core throws
                // DbUpdateConcurrencyException instead of returning false.
                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        //Stan alarmu zintegrowany: alarm nie jest WYSŁANY i nie ma zakończenia ORAZ alarm jest wysłany i nie ma zakończenia
        public AlarmWyliczony[] Alarm_GetActive()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // An alarm counts as active here when it has no end date, whatever its sent flag
                // or StanAlarmu value.
                return dbx.Alarmy.Where(a => a.DataZakończenia == null).ToArray();
            }
        }

        //Ustawienia Agenta - pobierany jest ostatni rekord
        public UstawieniaAgenta UstawieniaAgenta_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Returns the row with the highest Id, or null when the table is empty.
                return dbx.UstawieniaAgenta.OrderByDescending(ua => ua.Id).FirstOrDefault();
            }
        }

        public bool UstawieniaAgenta_Save(Evvitor.Model.UstawieniaAgenta ustawieniaAgenta)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Updates the newest row in place, or adds one when the table is empty, so
                // repeated saves never grow the table past one new row.
                var ustawieniaAgentaDb = dbx.UstawieniaAgenta.OrderByDescending(ua => ua.Id).FirstOrDefault();
                if (ustawieniaAgentaDb == null)
                {
                    ustawieniaAgentaDb = new UstawieniaAgenta();
                    dbx.UstawieniaAgenta.Add(ustawieniaAgentaDb);
                }

                ustawieniaAgentaDb.FromEvvitorModel(ustawieniaAgenta);

                result = dbx.SaveChanges();
            }

            // The row is tracked, so only values that actually changed are written. Saving values
            // identical to the stored ones affects zero rows and returns false.
            return result > 0;
        }

        //Ustawienia Powiadomień
        public UstawieniaPowiadomień[] UstawieniaPowiadomień_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaPowiadomień.ToArray();
            }
        }

        public UstawieniaPowiadomień UstawieniaPowiadomień_GetByRodzajAndStopien(int rodzaj, int stopien)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaPowiadomień.Where(p => p.Rodzaj == rodzaj && p.Stopien == stopien).FirstOrDefault();
            }
        }

        public bool UstawieniaPowiadomień_Save(Evvitor.Model.UstawieniaPowiadomień[] ustawieniaPowiadomień)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                
                // A null or empty array skips the loop. SaveChanges then has nothing to write, and
                // the method returns false.
                if (ustawieniaPowiadomień != null && ustawieniaPowiadomień.Length > 0)
                {
                    foreach (var objUstawieniaPowiadomień in ustawieniaPowiadomień)
                    {
                        bool isNew = false;

                        // Each entry is matched by Stopien and Rodzaj against saved rows only. A
                        // new row added for an earlier entry in the same array is not found by a
                        // later entry with the same pair.
                        var ustawieniaPowiadomieńDb = dbx.UstawieniaPowiadomień.FirstOrDefault(m => m.Stopien == objUstawieniaPowiadomień.Stopień && m.Rodzaj == objUstawieniaPowiadomień.Rodzaj);
                        if (ustawieniaPowiadomieńDb == null)
                        {
                            isNew = true;
                            ustawieniaPowiadomieńDb = new DAL.Model.UstawieniaPowiadomień();
                        }

                        ustawieniaPowiadomieńDb.FromEvvitorModel(objUstawieniaPowiadomień);
                        if (isNew)
                            dbx.Entry(ustawieniaPowiadomieńDb).State = EntityState.Added;
                        else
                            dbx.Entry(ustawieniaPowiadomieńDb).State = EntityState.Modified;
                    }
                }

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        //Ustawienia Małży
        public UstawieniaMałże[] UstawieniaMałże_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaMałże.ToArray();
            }
        }

        public UstawieniaMałże UstawieniaMałże_GetByNazwaKanału(string nazwa)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {

                // Equals is translated to SQL equality on the channel name. Returns the first
                // match, or null.
                return dbx.UstawieniaMałże.Where(um => um.NazwaKanału.Equals(nazwa)).FirstOrDefault();
            }
        }

        public UstawieniaMałże UstawieniaMałże_GetById(long id)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {

                return dbx.UstawieniaMałże.Where(um => um.Id == id).FirstOrDefault();
            }
        }

        public bool UstawieniaMałże_Save(UstawieniaAgentaMałże ustawieniaMałże)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                var count = dbx.UstawieniaMałże.Count();

                // Upsert keyed on NazwaKanału: a channel name not seen before adds a row, and a
                // known name updates that row.
                var dbObj = dbx.UstawieniaMałże.Where(um => um.NazwaKanału == ustawieniaMałże.NazwaKanału).FirstOrDefault();

                if (dbObj == null)
                {
                    dbObj = new UstawieniaMałże();
                    dbx.UstawieniaMałże.Add(dbObj);
                }

                // The model's values are copied into the tracked row. Only values that differ are
                // written, so an unchanged save returns false.
                dbObj.FromEvvitorModel(ustawieniaMałże);

                result = dbx.SaveChanges();                
            }

            return result > 0;
        }
        
        //Ustawienia Alarmów Innych - FirstOrDefault -> bo rekord unikalny
        public UstawieniaAlarmówInnych UstawieniaAlarmówInnych_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                    var count = dbx.UstawieniaAlarmówInnych.Count();

                    // Returns the newest row by Id, or null.
                    return dbx.UstawieniaAlarmówInnych.OrderByDescending(ua => ua.Id).FirstOrDefault();
            }
        }
        public bool UstawieniaAlarmówInnych_Save(Evvitor.Model.UstawieniaAlarmówInnych ustawieniaAlarmowInnych)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Same single-row upsert as UstawieniaAgenta_Save: the newest row is updated, or
                // one row is added when the table is empty.
                var ustawieniaAlarmówInnychDb = dbx.UstawieniaAlarmówInnych.OrderByDescending(ua => ua.Id).FirstOrDefault();
                if (ustawieniaAlarmówInnychDb == null)
                {
                    ustawieniaAlarmówInnychDb = new UstawieniaAlarmówInnych();
                    dbx.UstawieniaAlarmówInnych.Add(ustawieniaAlarmówInnychDb);
                }

                ustawieniaAlarmówInnychDb.FromEvvitorModel(ustawieniaAlarmowInnych);

                result = dbx.SaveChanges();
            }

            return result > 0;
        }
        //Ustawienia Alarmów Obumarcia
        public UstawieniaAlarmówObumarcia[] UstawieniaAlarmówObumarcia_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaAlarmówObumarcia.ToArray();
            }
        }

        public UstawieniaAlarmówObumarcia UstawieniaAlarmówObumarcia_GetByStopien(int stopien)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaAlarmówObumarcia.Where(a => a.Stopien == stopien).FirstOrDefault();
            }
        }

        public bool UstawieniaAlarmówObumarcia_Save(Evvitor.Model.UstawieniaAlarmówObumarcia[] ustawieniaAlarmówObumarcia)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                
                // A null or empty array saves nothing and returns false.
                if (ustawieniaAlarmówObumarcia != null && ustawieniaAlarmówObumarcia.Length > 0)
                {
                    foreach (var objUstawieniaAlarmówObumarcia in ustawieniaAlarmówObumarcia)
                    {
                        bool isNew = false;

                        // Rows are matched on Stopien alone. Entries in one array that repeat a
                        // Stopien not yet saved each lead to a separate Added row.
                        var ustawieniaAlarmówObumarciaDb = dbx.UstawieniaAlarmówObumarcia.FirstOrDefault(m => m.Stopien == objUstawieniaAlarmówObumarcia.Stopień);
                        if (ustawieniaAlarmówObumarciaDb == null)
                        {
                            isNew = true;
                            ustawieniaAlarmówObumarciaDb = new UstawieniaAlarmówObumarcia();
                        }

                        ustawieniaAlarmówObumarciaDb.FromEvvitorModel(objUstawieniaAlarmówObumarcia);
                        if (isNew)
                            dbx.Entry(ustawieniaAlarmówObumarciaDb).State = EntityState.Added;
                        else
                            dbx.Entry(ustawieniaAlarmówObumarciaDb).State = EntityState.Modified;
                    }
                }

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public bool UstawieniaAlarmówObumarcia_SaveByStopien(Evvitor.Model.UstawieniaAlarmówObumarcia ustawieniaAlarmówObumarcia)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {

                bool isNew = false;

                // Single-entry version of the batch save above: find by Stopien, then add or
                // rewrite every column.
                var ustawieniaAlarmówObumarciaDb = dbx.UstawieniaAlarmówObumarcia.Where(m => m.Stopien == ustawieniaAlarmówObumarcia.Stopień).FirstOrDefault();
                if (ustawieniaAlarmówObumarciaDb == null)
                {
                    isNew = true;
                    ustawieniaAlarmówObumarciaDb = new UstawieniaAlarmówObumarcia();
                }

                ustawieniaAlarmówObumarciaDb.FromEvvitorModel(ustawieniaAlarmówObumarcia);
                if(isNew)
                    dbx.Entry(ustawieniaAlarmówObumarciaDb).State = EntityState.Added; 
                else
                    dbx.Entry(ustawieniaAlarmówObumarciaDb).State = EntityState.Modified;
                
                result = dbx.SaveChanges();
            }

            return result > 0;
        }
        //Ustawienia Alarmów Zamknięcia analogicznie jak dla ustawień Alarmów Obumarcia.
        public UstawieniaAlarmówZamknięcia[] UstawieniaAlarmówZamknięcia_Get()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaAlarmówZamknięcia.ToArray();
            }
        }

        public UstawieniaAlarmówZamknięcia UstawieniaAlarmówZamknięcia_GetByStopien(int stopien)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.UstawieniaAlarmówZamknięcia.Where(a => a.Stopien == stopien).FirstOrDefault();
            }
        }

        public bool UstawieniaAlarmówZamknięcia_Save(Evvitor.Model.UstawieniaAlarmówZamknięcia[] ustawieniaAlarmówZamknięcia)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                var count = dbx.UstawieniaAlarmówZamknięcia.Count();

                // Unlike the other batch saves, this one has no null check, so the array must not
                // be null. An empty array returns false.
                foreach (var objUstawieniaAlarmówZamknięcia in ustawieniaAlarmówZamknięcia)
                {
                    bool isNew = false;

                    // Rows are matched on Stopien alone, as in the Obumarcia batch save.
                    var ustawieniaAlarmówZamknięciaDb = dbx.UstawieniaAlarmówZamknięcia.FirstOrDefault(m => m.Stopien == objUstawieniaAlarmówZamknięcia.Stopień);
                    if (ustawieniaAlarmówZamknięciaDb == null)
                    {
                        isNew = true;
                        ustawieniaAlarmówZamknięciaDb = new UstawieniaAlarmówZamknięcia();
                    }

                    ustawieniaAlarmówZamknięciaDb.FromEvvitorModel(objUstawieniaAlarmówZamknięcia);
                    if (isNew)
                        dbx.Entry(ustawieniaAlarmówZamknięciaDb).State = EntityState.Added;
                    else
                        dbx.Entry(ustawieniaAlarmówZamknięciaDb).State = EntityState.Modified;                 
                }

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public bool UstawieniaAlarmówZamknięcia_SaveByStopien(Evvitor.Model.UstawieniaAlarmówZamknięcia ustawieniaAlarmówZamknięcia)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
               
                    bool isNew = false;

                    var ustawieniaAlarmówZamknięciaDb = dbx.UstawieniaAlarmówZamknięcia.Where(m => m.Stopien == ustawieniaAlarmówZamknięcia.Stopień).FirstOrDefault();
                    if (ustawieniaAlarmówZamknięciaDb == null)
                    {
                        isNew = true;
                        ustawieniaAlarmówZamknięciaDb = new UstawieniaAlarmówZamknięcia();
                    }

                    ustawieniaAlarmówZamknięciaDb.FromEvvitorModel(ustawieniaAlarmówZamknięcia);
                    if (isNew)
                        dbx.Entry(ustawieniaAlarmówZamknięciaDb).State = EntityState.Added;
                    else
                        dbx.Entry(ustawieniaAlarmówZamknięciaDb).State = EntityState.Modified;

                result = dbx.SaveChanges();
            }

            return result > 0;
        }
        //Stan Małży - zapis odczytanego ze sterownika Agenta odczytu
        public StanMalzy[] StanMalzy_LoadAll()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.StanMalzy.ToArray();
            }
        }

        public bool StanMalzy_Save(Evvitor.Agent.State.StanMałży[] stanMalzy)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // The array must not be null. Each entry is matched to a stored row by
                // IndexKanalu.
                foreach (var objStanMalzy in stanMalzy)
                {
                    bool isNew = false;

                    var stanMalzyDb = dbx.StanMalzy.FirstOrDefault(m => m.IndexKanalu == objStanMalzy.IndexKanalu);
                    if(stanMalzyDb == null)
                    {
                        isNew = true;
                        // For a new channel, the one-argument conversion builds a fresh entity.
                        // For a stored channel, the overload below copies the values into the
                        // tracked row, which keeps its key.
                        stanMalzyDb = objStanMalzy.ToStanMalzyDb();
                    }
                    else
                    {
                        objStanMalzy.ToStanMalzyDb(stanMalzyDb);
                    }

                    if(isNew)
                        dbx.Entry(stanMalzyDb).State = EntityState.Added;
                    else
                        dbx.Entry(stanMalzyDb).State = EntityState.Modified; 
                }

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public StanMalzy StanMalzy_Get(int numerKanalu)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Returns the row for the given channel index, or null.
                return dbx.StanMalzy.Where(m => m.IndexKanalu == numerKanalu).FirstOrDefault();
            }
        }

        //Stan Alarmu - bez ograniczenia Stopnia Alarmu: pobranie informacji o wszystkich segmentach
        //z ograniczeniem na Stopień Alarmu: Pobranie informacji o stanie alarmu dla konkretnego segmentu => metoda z dwoma parametrami
        public StanAlarmu[] StanAlarmu_LoadAll()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.StanAlarmu.ToArray();
            }
        }

        public StanAlarmu StanAlarmu_GetByRodzajAndStopień(byte rodzajAlarmu, byte stopieńAlarmu)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // A row is matched on both kind and level. When no row matches, null is returned.
                return dbx.StanAlarmu.FirstOrDefault(s => s.RodzajAlarmu == rodzajAlarmu && s.AlarmLevel == stopieńAlarmu);
            }
        }

        //jeden wiersz w bazie sqlite reprezentuje pojedynczy stan alarmu - z polami Rodzaj -> Stopień -> IsAlarm -> itd
        //przy GET podajemy Rodzaj dla wszystkich Stopni lub tylko dla określonego Stopnia
        public StanAlarmu[] StanAlarmu_GetActiveByRodzaj(byte rodzajAlarmu)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Only rows with IsAlarm set are returned, across every level of the given kind.
                return dbx.StanAlarmu.Where(s => s.RodzajAlarmu == rodzajAlarmu && s.IsAlarm == true).ToArray();
            }
        }

        public bool StanAlarmu_SaveAllAsAlarmStateBase(AlarmStateBase[] alarms)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                foreach (var objAlarmStateBase in alarms)
                {
                    bool isNew = false;

                    StanAlarmu? stanAlarmuDb = null;
                    // Level states are matched on kind and level. Any other AlarmStateBase is
                    // matched on kind alone, which takes the first stored row of that kind. Both
                    // sides are cast to int so the enum and byte fields can be compared.
                    if (objAlarmStateBase is AlarmLevelState)
                        stanAlarmuDb = dbx.StanAlarmu.FirstOrDefault(m => 
                        ((int)m.RodzajAlarmu == (int)objAlarmStateBase.RodzajAlarmu) &&
                        ((int)m.AlarmLevel == (int)((AlarmLevelState)objAlarmStateBase).AlarmLevel));                    
                    else
                        stanAlarmuDb = dbx.StanAlarmu.FirstOrDefault(m => ((int)m.RodzajAlarmu == (int)objAlarmStateBase.RodzajAlarmu));

                    if (stanAlarmuDb == null)
                    {
                        isNew = true;
                        // For an unmatched state, a new entity is built from it. For a matched
                        // state, the overload below copies the state into the tracked row.
                        stanAlarmuDb = objAlarmStateBase.ToStanAlarmuDb();
                    }
                    else
                    {
                        objAlarmStateBase.ToStanAlarmuDb(stanAlarmuDb);
                    }

                    if (isNew)
                        dbx.Entry(stanAlarmuDb).State = EntityState.Added;
                    else
                        dbx.Entry(stanAlarmuDb).State = EntityState.Modified;
                }

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public bool StanAlarmu_Save(StanAlarmu stanAlarmu)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {               
                // Setting the state of a detached entity attaches it and updates every column by
                // its key. If that key has no row, EF Core throws instead of returning false.
                dbx.Entry(stanAlarmu).State = EntityState.Modified;

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public Zdarzenie[] Zdarzenie_LoadAll()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
               return dbx.Zdarzenia.ToArray();
            }
        }

        public int Zdarzenia_GetUnsentCount()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Zdarzenia.Where(a => a.CzyWysłanoDoChmury == false).Count();
            }
        }

        public Zdarzenie[] Zdarzenia_GetUnsent()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Zdarzenia.Where(z => z.CzyWysłanoDoChmury == false).ToArray();
            }
        }

        public Zdarzenie[] Zdarzenia_GetUnsent(int take, long lastKnownId)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Zdarzenia.Where(z => z.CzyWysłanoDoChmury == false && z.Id > lastKnownId).OrderBy(a => a.Id).Take(take).ToArray();
            }
        }

        public bool Zdarzenie_Save(Zdarzenie zdarzenie)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Always inserts, so each call adds a new event row.
                dbx.Zdarzenia.Add(zdarzenie);
                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public bool ZdarzenieStan_Save(long zdarzenieId)
        {
            int result = 0;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                Zdarzenie zdarzenie = new Zdarzenie();
                zdarzenie.Id = zdarzenieId;

                // Same stub technique as AlarmStan_Save: only the sent flag is written, and an
                // unknown Id throws on save.
                dbx.Zdarzenia.Attach(zdarzenie);
                zdarzenie.CzyWysłanoDoChmury = true;

                result = dbx.SaveChanges();
            }

            return result > 0;
        }

        public Zdarzenie[] Zdarzenia_GetForListPage(string sortProperty, string sortDirection, int pageSize, int pageNumber)
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                // Same paging rule as the alarm list: newest first, and a pageNumber of 0 or 1
                // gives the first page. The two sort parameters are not read.
                return dbx.Zdarzenia
                    .OrderByDescending(a => a.Id)
                    .Skip(pageNumber > 1 ? (pageNumber - 1) * pageSize : 0)
                    .Take(pageSize)
                    .ToArray();
            }
        }
        public int Zdarzenia_GetCount()
        {
            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Zdarzenia.Count();
            }
        }

        public Zdarzenie[] Zdarzenia_GetFromPeriod(DateTime? startDate, DateTime? endDate)
        {
            // Null bounds become DateTime.MinValue and DateTime.MaxValue, so the range stays
            // inclusive at both ends, as in Alarm_GetFromPeriod.
            if (startDate == null)
                startDate = DateTime.MinValue;
            if (endDate == null)
                endDate = DateTime.MaxValue;

            using (AgentDbContext dbx = new AgentDbContext(FileName))
            {
                return dbx.Zdarzenia.Where(z => z.DataZdarzenia >= startDate && z.DataZdarzenia <= endDate).ToArray();
            }
        }
    }
}
