/*
 * Lists the four HTTP request verbs as an internal enum.
 */
namespace ZaldaLor.Authority.Util
{
    enum HttpVerbNew
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
