/*
 * Stores controller readings in a local database file, opening a new OdczytyDbContext in each call
 * so that no tracked state carries over between calls. The constructor creates the database when
 * it is missing, so later calls rely on it existing. Reads use no tracking and normalise raw
 * channel values with SetRangeAndAbsValues before returning: a stored 65535 becomes (short)-1 and
 * then 1. Unsent readings are paged by Id and then marked sent one at a time.
 */
using Microsoft.EntityFrameworkCore;
using Evvitor.Agent.DAL.Model;
using Evvitor.Model;
using OdczytSterownika = Evvitor.Agent.DAL.Model.OdczytSterownika;

namespace Evvitor.Agent.DAL;

public class OdczytyDbDAL
{
    public OdczytyDbDAL(string fileName)
    {
        FileName = fileName;

        using (var ctx = new OdczytyDbContext(FileName))
        {
            ctx.Database.EnsureCreated();
        }
    }

    public string FileName { get; private set; }

    public bool Odczyt_Save(OdczytSterownika odczyt)
    {
        int saved = 0;

        using (var ctx = new OdczytyDbContext(FileName))
        {
            ctx.OdczytySterownika.Add(odczyt);
            saved = ctx.SaveChanges();
        }

        return saved > 0;
    }

    /// <summary>
    /// Marks a reading as sent without loading it. A stub holding only the Id is attached, and the
    /// flag is changed after attaching, so only IsSentToServer is updated. If no row has that Id,
    /// SaveChanges throws a concurrency exception.
    /// </summary>
    public bool OdczytStan_Save(long odczytId)
    {
        int saved = 0;

        using (var ctx = new OdczytyDbContext(FileName))
        {
            var odczyt = new OdczytSterownika { Id = odczytId };

            ctx.OdczytySterownika.Attach(odczyt);
            odczyt.IsSentToServer = true;

            saved = ctx.SaveChanges();
        }

        return saved > 0;
    }

    public int Odczyty_GetUnsentCount()
    {
        using (var ctx = new OdczytyDbContext(FileName))
        {
            return ctx.OdczytySterownika.AsNoTracking().Count(o => o.IsSentToServer == false);
        }
    }

    public OdczytHistoria OdczytHistoria_GetLatest()
    {
        var odczyt = Odczyty_GetLatest();

        if (odczyt == null) return null;

        return odczyt.ToEvvitorModelOdczytHistoria();
    }

    /// <summary>
    /// Keyset paging: pass the largest Id from the previous page as lastKnownId to get the next
    /// take unsent readings in Id order. A value below every Id starts from the first reading.
    /// </summary>
    public OdczytSterownika[] Odczyty_GetUnsent(int take, long lastKnownId)
    {
        OdczytSterownika[] tmp;
        using (var ctx = new OdczytyDbContext(FileName))
        {
            tmp = ctx.OdczytySterownika.AsNoTracking().Where(o => o.IsSentToServer == false && o.Id > lastKnownId).OrderBy(o => o.Id).Take(take).ToArray();
        }

        foreach (var t in tmp) t.SetRangeAndAbsValues();

        return tmp;
    }

    public OdczytSterownika Odczyty_GetLatest()
    {
        OdczytSterownika result;

        using (var ctx = new OdczytyDbContext(FileName))
        {
            result = ctx.OdczytySterownika.AsNoTracking().OrderByDescending(o => o.Id).FirstOrDefault();
        }

        if (result != null)
        {
            result.SetRangeAndAbsValues();
        }

        return result;
    }

    /// <summary>
    /// Both bounds are inclusive and are compared with the UTC ticks stored in Data. A null bound
    /// becomes the MinValue or MaxValue ticks, which leaves the range open on that side.
    /// </summary>
    public OdczytSterownika[] Odczyty_GetFromPeriod(long? startDate_Ticks, long? endDate_Ticks)
    {
        if (startDate_Ticks == null)
            startDate_Ticks = DateTime.MinValue.ToUniversalTime().Ticks;

        if (endDate_Ticks == null)
            endDate_Ticks = DateTime.MaxValue.ToUniversalTime().Ticks;

        try
        {
            OdczytSterownika[] odczyty;

            using (var ctx = new OdczytyDbContext(FileName))
            {
                odczyty = ctx.OdczytySterownika.AsNoTracking().Where(o => o.Data >= startDate_Ticks && o.Data <= endDate_Ticks).ToArray();
            }

            foreach (var o in odczyty)
            {
                o.SetRangeAndAbsValues();
            }

            return odczyty;
        }
        catch (Exception ex)
        {
            // Any failure is written to the console, and the caller gets an empty array instead of
            // an exception.
            Console.WriteLine(ex.ToString());
        }

        return new OdczytSterownika[] { };
    }
}
