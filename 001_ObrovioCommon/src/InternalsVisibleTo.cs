// Obrovio.CMS (008) uses 001's internal HtmlToText and SerializableBase.Deserialize.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Obrovio.CMS")]
