/*
 * Serializable comparison operators for filters, numbered 0 to 13 without gaps, each with a
 * Description text for display. isnull and isnotnull at 2 and 3 are separate members from isempty
 * and isnotempty at 12 and 13.
 */
using System;
using System.ComponentModel;

namespace Obrovio.Common.Enums
{
    [Serializable]
    public enum FilterOperator
    {
        [Description("Equal to")]
        eq = 0,
        [Description("Not equal to")]
        neq = 1,
        [Description("Is equal to null")]
        isnull = 2,
        [Description("Is not equal to null")]
        isnotnull = 3,
        [Description("less than")]
        lt = 4,
        [Description("less than or equal to")]
        lte=5,
        [Description("greater than")]
        gt =6,
        [Description("greater than or equal to")]
        gte =7,
        [Description("Starts with")]
        startswith = 8,
        [Description("End with")]
        endswith = 9,
        [Description("Contains")]
        contains = 10,
        [Description("Does not contain")]
        doesnotcontain = 11,
        [Description("Is empty")]
        isempty =12,
        [Description("Is not empty")]
        isnotempty = 13
    }
}
