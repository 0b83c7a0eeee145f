/*
 * Serializable option holder for a template entry, with no members of its own.
 */
using System;
using Obrovio.Common;

namespace Obrovio.CMS.PDF
{
    [Serializable]
    public class EntryOptions : SerializableBase
    {
    }
}
