/*
 * A cloneable filter node that builds its filter as XML in a given namespace for a given model
 * type.
 */
using System;
using System.Xml.Linq;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
    public interface IFilterNode:ICloneable
    {
        XElement GetFilterXml(XNamespace xNamespace, Type modelType);
    }
}
