/*
 * Declares UnsupportedDataType, an exception type that adds nothing to System.Exception.
 */
namespace Obbetec.Data.ObbetecClient
{
    class UnsupportedDataType : System.Exception
    {
    }
}
