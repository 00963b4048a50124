/*
 * Rewrites the scheme of a URI string to http, net.pipe or net.tcp, keeping the rest of the
 * address. ConvType values are used as indexes into SCHEMES, so the enum and the array must stay
 * in the same order.
 */
using System;

namespace NucSoftwareStudioService.Utilities
{
    public static class UrlUtil
    {
        public static string ConvertUri(string uriStr, ConvType convType)
        {
            // The port is dropped only for net.pipe.
            return ConvertUri(uriStr, SCHEMES[(int)convType], convType == ConvType.N_PIPE);
        }
        public static string ConvertUri(string uriStr, string scheme, bool removePort = false)
        {
            var uri = new Uri(uriStr);
            if (removePort)
            {
                return uri.GetComponents(UriComponents.Scheme
                                       | UriComponents.UserInfo
                                       | UriComponents.Host
                                       | UriComponents.Path
                                       | UriComponents.Query
                                       | UriComponents.Fragment, UriFormat.UriEscaped)
                          .Substring(uri.Scheme.Length).Insert(0, scheme);
            }
            else
                return scheme + uriStr.Substring(uri.Scheme.Length);
        }
        /// <summary>
        /// Index 0, 1 and 2 correspond to HTTP, N_PIPE and N_TCP.
        /// </summary>
        static readonly string[] SCHEMES = { "http", "net.pipe", "net.tcp" };
    }
    public enum ConvType
    {
        HTTP = 0,
        N_PIPE = 1,
        N_TCP = 2
    }
}
