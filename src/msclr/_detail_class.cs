/*
 * Holds two static strings: _safe_true takes the nested struct's readonly string, and _safe_false
 * is null.
 */
using System;

namespace msclr
{
    struct _detail_class
    {
        public static String _safe_true = dummy_struct.dummy_string;

        public static String _safe_false = null;

        public struct dummy_struct
        {
            public static readonly String dummy_string = "";
        };
    };
}
