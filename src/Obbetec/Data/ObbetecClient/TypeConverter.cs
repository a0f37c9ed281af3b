/*
 * Maps ObbetecDbType values to type names and copies CLR values into native out-parameters,
 * writing each value's byte size. Every ObjectToNative overload checks the value's exact runtime
 * type and throws ArgumentException for anything else. Unsigned inputs are stored as the signed
 * type of the same width, and DateTime is stored as a double. The byte-array overload is the only
 * one that allocates native memory, which the caller then owns.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Obbetec.Data.ObbetecClient
{
    // Converts between C# types and the driver's native values
    public class TypeConverter
    {
        /// <summary>
        /// Returns the type name for each listed ObbetecDbType; any value not listed returns an
        /// empty string.
        /// </summary>
        public static string GetObbetecDBType(ObbetecDbType type)
        {
            switch (type)
            {
                case ObbetecDbType.SmallInt:
                    return "SmallInt";
                case ObbetecDbType.Int:
                    return "Int";
                case ObbetecDbType.Float:
                    return "Float";
                case ObbetecDbType.Double:
                    return "Double";
                case ObbetecDbType.DateTime:
                    return "DateTime";
                case ObbetecDbType.Char:
                    return "Char";
                case ObbetecDbType.NVarChar:
                    return "NChar";
                case ObbetecDbType.UniqueIdentifier:
                    return "UniqueIdentifier";
                case ObbetecDbType.BigInt:
                    return "BigInt";
                case ObbetecDbType.Text:
                    return "Text";
                case ObbetecDbType.Blob:
                    return "Blob";
                case ObbetecDbType.NText:
                    return "NText";
                case ObbetecDbType.Guid:
                    return "Guid";
            }
            return "";
        }

        /// <summary>
        /// Copies a byte array into a buffer from malloc and writes its length to size.
        /// The buffer is returned, not freed here. A null value throws NullReferenceException at
        /// GetType.
        /// </summary>
        public static unsafe sbyte* ObjectToNative(object value, int* size)
        {
            if (value.GetType() != typeof(Byte[]))
            {
                throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture,
                            "Convertion error. Expected System::Byte[], got {0}",
                            value.GetType().FullName));
            }

            Byte[] arrayValue = (Byte[])value;
            int arrayLength = arrayValue.Length;
            *size = arrayLength;
            sbyte *returnValue = (sbyte*)ScdriverInterop.malloc((uint)arrayLength);
            // Each byte is stored as sbyte with the same bits, so 200 is stored as -56.
            for (int i = 0; i < *size; i++)
            {
                *(returnValue + i) = (sbyte)arrayValue[i];
            }
            return returnValue;
        }

        /// <summary>
        /// Only an exact Single is accepted; a boxed double such as 1.0 throws, even though it
        /// would fit.
        /// </summary>
        public static unsafe void ObjectToNative(object value, float* v, int* size)
        {
            if (value.GetType() != typeof(Single))
            {
                throw new ArgumentException(
                        string.Format("Invalid type. Expected System::Single, got {0}",
                            value.GetType().FullName));
            }
            *v = (float)value;
            *size = 4; //size of float
        }

        /// <summary>
        /// A DateTime is stored as an OLE Automation date, counting days from 30 December 1899 as a
        /// double. For example, noon on 1 January 1900 becomes 2.5.
        /// </summary>
        public static unsafe void ObjectToNative(object value, double* v, int* size)
        {
            if (value.GetType() != typeof(Double) && value.GetType() != typeof(DateTime))
            {
                throw new ArgumentException(
                        string.Format("Invalid type. Expected System::Double|System::DateTime, got {0}",
                            value.GetType().FullName));
            }

            if (value.GetType() == typeof(Double))
            {
                *v = (Double)value;
            }
            else
            {
                DateTime val = (DateTime)value;
                *v = val.ToOADate();
            }

            *size = 8; //size of double
        }

        /// <summary>
        /// A UInt64 keeps its bit pattern, so 18446744073709551615 becomes -1 unless overflow
        /// checking is turned on.
        /// </summary>
        public static unsafe void ObjectToNative(object value, long* v, int* size)
        {
            if (value.GetType() == typeof(Int64))
            {
                *v = (Int64)value;
            }
            else if (value.GetType() == typeof(UInt64))
            {
                *v = (Int64)(UInt64)value;
            }
            else
            {
                throw new ArgumentException(
                    string.Format("Invalid type. Expected System::Int64, got {0}",
                        value.GetType().FullName));
            }
            *size = 8; //size of BigInt
        }

        /// <summary>
        /// Accepts Int32 or UInt32; a UInt32 of 4294967295 keeps its bits and becomes -1, with 4
        /// written as the size.
        /// </summary>
        public static unsafe void ObjectToNative(object value, int* v, int* size)
        {
            if (value.GetType() == typeof(Int32))
            {
                *v = (Int32)value;
            }
            else if (value.GetType() == typeof(UInt32))
            {
                *v = (Int32)(UInt32)value;
            }
            else
            {
                throw new ArgumentException(
                    string.Format("Invalid type. Expected System::Int64, got {0}",
                        value.GetType().FullName));
            }
            *size = 4; //size of Int
        }

        /// <summary>
        /// A UInt16 of 65535 keeps its bits and becomes -1; the size written is 2.
        /// </summary>
        public static unsafe void ObjectToNative(object value, short* v, int* size)
        {
            if (value.GetType() == typeof(Int16))
            {
                *v = (Int16)value;
            }
            else if (value.GetType() == typeof(UInt16))
            {
                UInt16 val = (UInt16)value;
                *v = (Int16)val;
            }
            else
            {
                throw new ArgumentException(
                    string.Format("Invalid type. Expected System::Int64, got {0}",
                        value.GetType().FullName));
            }
            *size = 2; //size of SmallInt
        }

        /// <summary>
        /// The private constructor stops instances from being created, so the class is used only
        /// through its static methods.
        /// </summary>
        private TypeConverter()
        {
        }
    }
}
