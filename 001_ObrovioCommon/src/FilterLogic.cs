/*
 * Serializable way of joining filter conditions, and = 0 or or = 1, with Description texts.
 */
using System;
using System.ComponentModel;

namespace Obrovio.Common
{
    [Serializable]
    public enum FilterLogic
    {
        [Description("And")]
        and = 0,
        [Description("Or")]
        or = 1
    }
}
