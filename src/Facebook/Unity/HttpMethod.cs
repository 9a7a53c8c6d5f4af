/*
 * HTTP verbs for requests through this layer; GET is the zero default.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
