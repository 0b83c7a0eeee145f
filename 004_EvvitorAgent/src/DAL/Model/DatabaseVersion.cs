using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Klasa reprezentująca wersję tabeli w bazodanowej
    /// </summary>
    public class DatabaseVersion
    {
        /// <summary>
        /// Nazwa tabeli
        /// </summary>
        [Key]
        public string Name { get; set; }

        /// <summary>
        /// Wersja tabeli
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Data i czas utworzenia tabeli
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Data i czas modyfikacji tabel
        /// </summary>
        public DateTime DateModified { get; set; }
    }
}
