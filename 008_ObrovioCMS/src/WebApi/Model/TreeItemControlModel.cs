/*
 * Carries one control value of a tree item: its type byte, value and text, plus an optional date,
 * identifier, flag and custom XML metadata.
 */
using System;

namespace Obrovio.CMS.WebApi.Model
{
    public class TreeItemControlModel
    {
        public byte ControlType { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
        public DateTime? Date { get; set; }
        public int? Ident { get; set; }
        public bool? State { get; set; }
        public XmlCustomOptions MetaData { get; set; }
    }
}
