/*
 * Holds the authority, redirect and API addresses, client identifier and requested scopes used for
 * sign-in and API calls.
 */
namespace SymeVex
{
    public static class Constants
    {
        /// <summary>
        /// These are mutable static fields rather than const, so code can reassign them at runtime.
        /// </summary>
        public static string AuthorityUri = "https://portal.example/authorizationserver/";
        public static string RedirectUri = "selveren-mobile://callback";
        public static string ApiUri = "https://portal.example/ResourceApi/";
        public static string ClientId = "YOUR_CLIENT_ID";
        public static string Scope = "openid profile resourceApi";
    }
}
