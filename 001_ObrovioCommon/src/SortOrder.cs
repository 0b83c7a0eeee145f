/*
 * Serializable sort direction, Asc = 0 and Desc = 1, taken as an optional SortOrder? by the paged
 * audit queries.
 */
using System;

namespace Obrovio.Common
{
    [Serializable]
    public enum SortOrder
    {
        Asc = 0,
        Desc = 1
    }
}
