/*
 * Wraps the outcome of a database call: a boolean result, the direct return value and, when
 * available, an XML result element. From that element it reads the result code, session id,
 * counts, ids, message and optional error details, all in the result namespace. Without XML, only
 * the passed result code is kept and the other XML-derived values stay at their defaults.
 * ResultMeaning folds any result code into the SqlResult categories, and the implicit conversions
 * let callers treat the object as a bool or as its result code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obrovio.Common.DAL
{
    public sealed class DalResult
    {
        const string XmlSchemaUri = @"http://www.obrovio.example/CMS/Result";

        public enum SqlResult
        {
            UnknownOrInvalid = 0,
            OK = 1,
            Error = -1,
            NotFoundOrRowVersionConflict = -2
        }

        public bool Result { get; private set; }

        public int DirectReturn { get; private set; }

        public int ResultCode { get; private set; }

        public int SessionId { get; private set; }

        public int? RowsCount { get; private set; }

        public int? TransCount { get; private set; }

        public IEnumerable<string> Ids { get; private set; }

        public string Message { get; private set; }

        public bool HasError
        {
            get { return Error != null; }
        }

        /// <summary>
        /// Codes above 1 count as OK and codes below -2 count as Error; 0, 1, -1 and -2 map to
        /// their own members. Example: 5 gives OK, -7 gives Error and 0 gives UnknownOrInvalid.
        /// </summary>
        public SqlResult ResultMeaning
        {
            get
            {
                if (ResultCode > (int)SqlResult.OK)
                    return SqlResult.OK;
                else
                    return ResultCode < (int)SqlResult.NotFoundOrRowVersionConflict ? SqlResult.Error : (SqlResult)ResultCode;
            }
        }

        public ErrorResult Error { get; private set; }

        /// <summary>
        /// When xml is present, returnResultCode is ignored and ResultCode comes from the Result
        /// attribute.
        /// </summary>
        internal DalResult(bool returnResult, int returnResultCode, int directReturn, XElement xml)
        {
            this.Result = returnResult;
            this.DirectReturn = directReturn;
            if (xml != null)
            {
                // The int casts on Result and SessionId throw if those attributes are absent.
                // RowsCount and TransCount become null when missing.
                this.ResultCode = (int)xml.Attribute("Result");
                this.SessionId = (int)xml.Attribute("SessionId");
                this.RowsCount = (int?)xml.Attribute("RowsCount");
                this.TransCount = (int?)xml.Attribute("TransCount");
                // Ids is a deferred query over the XML that runs again on each enumeration. An
                // absent Ids element gives an empty array.
                this.Ids = xml.Element(XName.Get("Ids", XmlSchemaUri))?.Elements(XName.Get("Id", XmlSchemaUri)).Select(e => e.Value) ?? new string[0];
                this.Message = xml.Element(XName.Get("Message", XmlSchemaUri))?.Value;

                XName errorXName = XName.Get("Error", XmlSchemaUri);
                if (xml.Element(errorXName) != null)
                {
                    this.Error = new ErrorResult(xml.Element(errorXName));
                }
            }
            else
            {
                this.ResultCode = returnResultCode;
            }
        }

        /// <summary>
        /// Reports the Result flag, not whether ResultCode means OK.
        /// </summary>
        public static implicit operator bool (DalResult dalResult)
        {
            return dalResult.Result;
        }

        public static implicit operator int (DalResult dalResult)
        {
            return dalResult.ResultCode;
        }

        public override string ToString()
        {
            // When the object was built without XML, Ids is null and is shown as empty.
            string ids = String.Join(";", Ids ?? Enumerable.Empty<string>());
            string result = $"{ResultMeaning.ToString()}, Result code: {ResultCode} ({SessionId}), Ids: {ids}";
            if (HasError)
            {
                result += Environment.NewLine + Error.ToString();
            }
            return result;
        }

        public class ErrorResult
        {
            public int Number { get; private set; }

            public int Severity { get; private set; }

            public int State { get; private set; }

            public int Line { get; private set; }

            public string Procedure { get; private set; }

            public string Message { get; private set; }

            /// <summary>
            /// ErrorNumber, Severity, State and Line are required attributes. The Procedure and
            /// Message elements may be absent, and then those properties stay null.
            /// </summary>
            internal ErrorResult(XElement xml)
            {
                this.Number = (int)xml.Attribute("ErrorNumber");
                this.Severity = (int)xml.Attribute("Severity");
                this.State = (int)xml.Attribute("State");
                this.Line = (int)xml.Attribute("Line");
                this.Procedure = xml.Element(XName.Get("Procedure", XmlSchemaUri))?.Value;
                this.Message = xml.Element(XName.Get("Message", XmlSchemaUri))?.Value;
            }

            public override string ToString()
            {
                return $"Error {Number}, Level {Severity}, State {State}, Line {Line}: {Message}";
            }
        }
    }
}
