/*
 * Numeric codes for the driver's column types. NVarChar and NChar share one value, as do VarChar
 * and Char, and SmallInt and TinyInt, so those names cannot be told apart once stored.
 */
using System;

namespace Obbetec.Data.ObbetecClient
{
    public enum ObbetecDbType
    {
        Blob = 0x8003,
        Guid = 0x48,
        Text = 0x8002,
        DateTime = 7,
        Null = 1,
        NText = 0x8004,
        NVarChar = 0x19,
        NChar = 0x19,
        VarChar = 8,
        Char = 8,
        Float = 4,
        Double = 5,
        UniqueIdentifier = 0x8000,
        BigInt = 0x8001,
        Int = 3,
        SmallInt = 2,
        TinyInt = 2,
        DateTimeOffset = 0x8005,
        TimeStamp = 0x8006
    }
}
