/*
 * Holds a shared constant naming the local database file.
 */
using System;

namespace ObnoRo.Common
{
    public static class Constants
    {
        public const String LocalDbName = "ObnoRo.db";
    }
}
