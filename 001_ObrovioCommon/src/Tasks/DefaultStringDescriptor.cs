namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// Wszystkie zadania domyślnie korzystają z tej klasy do przekazywania argumentów do tasku.
    /// </summary>
    public class DefaultStringDescriptor : ITaskDescriptor
    {
        /// <summary>
        /// Tworzy nowy pusty deskryptor.
        /// </summary>
        public DefaultStringDescriptor()
        {
            // Starts with an empty description rather than null, so SerializeToString returns an
            // empty string.
            Description = string.Empty;
            IsValid = true;
        }

        /// <summary>
        /// Tworzy nowy deskryptor z podanym opisem.
        /// </summary>
        /// <param name="strDescriptor">Opis deskryptora.</param>
        public DefaultStringDescriptor(string strDescriptor)
        {
            Description = strDescriptor;
            // IsValid is always true; no constructor or setter in this class sets it to false.
            IsValid = true;
        }

        /// <summary>
        /// Informuje, czy ten deskryptor jest poprawny.
        /// </summary>
        public bool IsValid { get; private set; }
        /// <summary>
        /// Opis deskryptora.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Serializuje deskryptor do ciągu znaków.
        /// </summary>
        public string SerializeToString()
        {
            return Description;
        }
    }
}
