/*
 * Names two connection languages; DQL is zero, so it is the enum's default value.
 */
namespace Obbetec.Data.ObbetecClient
{
    public enum ConnectionLanguage
    {
        SQL = 1,
        DQL = 0
    }
}
