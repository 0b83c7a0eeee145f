/*
 * Recipient entry holding an address with an optional display name; each new instance gets a fresh
 * random AddressId.
 */
using System;

namespace Obrovio.Common.Mail
{
    public class MessageAddress
    {
        public MessageAddress()
        {
            AddressId = Guid.NewGuid();
        }

        public Guid AddressId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }

    }
}
