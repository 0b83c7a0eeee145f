/*
 * Carries one event between the local database row, the shared Evvitor.Model.Zdarzenie and the API
 * view model. FromEvvitorModel fills a row from the shared model, while ToEvvitorModel and
 * ToEvvitorAPIViewModel read a row back out.
 */
using Evvitor.API.ViewModels;
using Evvitor.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Logged event, stored in the "Zdarzenia" table; CzyWysłanoDoChmury marks it as sent.
    /// </summary>
    public class Zdarzenie
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public DateTime DataZdarzenia { get; set; }

        public TypZdarzenia TypZdarzenia { get; set; }

        public RodzajZdarzenia RodzajZdarzenia { get; set; }

        /// <summary>
        /// Starts empty, so a new row's description is an empty string rather than null.
        /// </summary>
        public string Opis { get; set; } = string.Empty;

        public bool CzyWysłanoDoChmury { get; set; }

        /// <summary>
        /// The Id is not copied: a new row gets its own from the database.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.Zdarzenie zdarzenie)
        {
            this.DataZdarzenia = zdarzenie.DataZdarzenia;
            this.TypZdarzenia = zdarzenie.TypZdarzenia;
            this.RodzajZdarzenia = zdarzenie.RodzajZdarzenia;
            this.Opis = zdarzenie.Opis;
            this.CzyWysłanoDoChmury = zdarzenie.CzyWysłanoDoChmury;
        }

        public Evvitor.Model.Zdarzenie ToEvvitorModel()
        {
            var obj = new Evvitor.Model.Zdarzenie();
            // Unlike FromEvvitorModel, this copies the Id, so the shared model keeps the row's
            // identity.
            obj.Id = this.Id;
            obj.DataZdarzenia = this.DataZdarzenia;
            obj.TypZdarzenia = this.TypZdarzenia;
            obj.RodzajZdarzenia = this.RodzajZdarzenia;
            obj.Opis = this.Opis;
            obj.CzyWysłanoDoChmury = this.CzyWysłanoDoChmury;
            return obj;
        }

        public ZdarzenieViewModel ToEvvitorAPIViewModel()
        {
            // The long Id is narrowed to int and both enums to byte to fit this constructor. Its
            // second argument is fixed at 0 and its sixth at null.
            return new ZdarzenieViewModel((int)this.Id, 0, (byte)this.TypZdarzenia, (byte)this.RodzajZdarzenia, this.DataZdarzenia, null, this.Opis);
        }
    }
}
