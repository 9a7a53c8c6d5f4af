/*
 * App link result: link URLs, a ref string and extra key-value data.
 */
namespace Facebook.Unity
{
    using System.Collections.Generic;

    public interface IAppLinkResult : IResult
    {
        IDictionary<string, object> Extras { get; }

        string Ref { get; }

        string TargetUrl { get; }

        string Url { get; }
    }
}
