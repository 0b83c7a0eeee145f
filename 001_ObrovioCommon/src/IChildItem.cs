/*
 * An item that links to a parent of reference type P through a settable Parent.
 */
using System.Xml.Serialization;

namespace Obrovio.Common
{
    public interface IChildItem<P> where P : class
    {
        P Parent { get; set; }
    }
}
