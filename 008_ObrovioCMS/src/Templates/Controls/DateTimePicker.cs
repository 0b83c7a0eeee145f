/*
 * Template control value holding a moment in the inherited Date field and rendering it as text.
 * DateTimeOptions, taken from the template control's defaults for this value's language, choose
 * whether a date part, a time part or both are written and in which format. The options are
 * deserialized from XML on first use and cached in a field, and ToString reads them for every part
 * it writes.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.CMS.Pages;
using Obrovio.Common;

using Obrovio.CMS.Pages.TreeItems;



namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class DateTimePicker : TemplateControlValueBase
    {
        /// <summary>
        /// Cached options; null until TemplateDateTimeOptions first runs, then kept for the life of
        /// the instance.
        /// </summary>
        private DateTimeOptions tplDateTimeOptions;

        internal DateTimePicker(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        private DateTimeOptions TemplateDateTimeOptions
        {
            get
            {   
                // Falls back to new DateTimeOptions when there is no template control, no defaults
                // for this language, empty XML, or XML that does not yield a DateTimeOptions. The
                // fallback is cached too, so the lookup is not retried.
                if (this.tplDateTimeOptions == null)
                {
                    if (this.templateControl != null)
                    {
                        TemplateControlDefaults tcDefaults = null;

                        if (this.templateControl.Defaults.TryGetValue(this.LanguageId, out tcDefaults))
                        {
                            if (!String.IsNullOrEmpty(tcDefaults.XmlStringOptions))
                            {
                                this.tplDateTimeOptions = SerializableBase.Deserialize(tcDefaults.XmlStringOptions, typeof(DateTimeOptions)) as DateTimeOptions;

                                if (this.tplDateTimeOptions != null)
                                    return this.tplDateTimeOptions;
                            }
                        }
                    }

                    this.tplDateTimeOptions = new DateTimeOptions();
                }

                return this.tplDateTimeOptions;
            }
        }




        public override object Clone()
        {
            return new DateTimePicker(this.templateControl, this);
        }

        public override String ToString()
        {
            if (Date.HasValue)
            {

                String format = String.Empty;

                // The date part is written for Date, DateTime and the enum's default value, so an
                // options object with no type set still prints a date.
                if (this.TemplateDateTimeOptions.DateTimeType == default(DateTimeType) || this.TemplateDateTimeOptions.DateTimeType == DateTimeType.Date || this.TemplateDateTimeOptions.DateTimeType == DateTimeType.DateTime)
                {

                    // Default and ShortLocal use the current culture's short date. ShortPolish
                    // always gives a two-digit day, a two-digit month and a four-digit year joined
                    // by hyphens. Long uses the culture's long date, and any other value leaves
                    // the date text empty.
                    switch (this.TemplateDateTimeOptions.DateFormatting)
                    {
                        case DateFormatting.Default:
                        case DateFormatting.ShortLocal:
                            format = Date.Value.ToShortDateString();
                            break;
                        case DateFormatting.ShortPolish:
                            format = Date.Value.ToString("dd-MM-yyyy");
                            break;
                        case DateFormatting.Long:
                            format = Date.Value.ToLongDateString();
                            break;
                        default:
                            format = String.Empty;
                            break;
                    }
                    
                }

                // The time part is added for Time and DateTime, with a space in front only when a
                // date part was written.
                if (this.TemplateDateTimeOptions.DateTimeType == DateTimeType.Time || this.TemplateDateTimeOptions.DateTimeType == DateTimeType.DateTime)
                {
                    if (format.Length > 0)
                        format += " ";

                    switch (this.TemplateDateTimeOptions.TimeFormatting)
                    {
                        case TimeFormatting.Default:
                            format += Date.Value.ToShortTimeString();
                            break;
                        case TimeFormatting.Time24H:
                            format += Date.Value.ToString("HH:mm");
                            break;
                        case TimeFormatting.Time24HWithSeconds:
                            format += Date.Value.ToString("HH:mm:ss");
                            break;
                        case TimeFormatting.Time12H:
                            // tt is the culture's AM/PM designator, which can be empty and then
                            // leaves a trailing space.
                            format += Date.Value.ToString("hh:mm tt");
                            break;
                        case TimeFormatting.Time12HWithSeconds:
                            format += Date.Value.ToString("hh:mm:ss tt");
                            break;

                    }
                    
                    // Removes that trailing space, as well as the separator space when
                    // TimeFormatting matched no case.
                    format = format.TrimEnd();
                }
                return format;


            }

            // Reached only when Date has no value, so this always yields an empty string.
            return Date.HasValue ? Date.Value.ToShortDateString() : String.Empty;
        }

       
    }
}
