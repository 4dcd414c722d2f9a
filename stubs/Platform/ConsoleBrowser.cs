// Stand-in for the phone: the system browser that OidcClient opens for sign-in and sign-out (IdentityModel.OidcClient.Browser.IBrowser).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;

namespace SymeVex.Platform
{
    // Follows the portal's pages over HTTP: fills its sign-in form with the user name and password (from --user/--password,
    // else asked for on the screen) and hands the redirect to the app's callback URL back to OidcClient.
    public class ConsoleBrowser : IBrowser
    {
        // Set by the host from its command line; tried once per sign-in before asking.
        public static string User { get; set; }
        public static string Password { get; set; }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            try
            {
                return await BrowseAsync(options, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = e.Message };
            }
        }

        private static async Task<BrowserResult> BrowseAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            using (var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer(), UseCookies = true })
            using (var client = new HttpClient(handler))
            {
                bool settingsTried = false;
                var url = new Uri(options.StartUrl);
                HttpResponseMessage response = await client.GetAsync(url, cancellationToken).ConfigureAwait(false);
                for (int step = 0; step < 20; step++)
                {
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
                    {
                        Uri location = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new Uri(url, response.Headers.Location);
                        string target = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location.OriginalString : location.AbsoluteUri;
                        if (target.StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase))
                            return new BrowserResult { ResultType = BrowserResultType.Success, Response = target };
                        url = location;
                        response = await client.GetAsync(url, cancellationToken).ConfigureAwait(false);
                        continue;
                    }
                    string html = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Only the first form is read, by pattern matching on the HTML. Unlike a real
                    // browser, no script runs and nothing is rendered, so a sign-in page whose
                    // form exists only after its scripts run ends in an HttpError here.
                    Match form = Regex.Match(html, @"<form\b[^>]*>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (!response.IsSuccessStatusCode || !form.Success)
                        return new BrowserResult
                        {
                            ResultType = BrowserResultType.HttpError,
                            Error = "The page " + url + " answered " + (int)response.StatusCode + " without a sign-in form."
                        };

                    Screen screen = Screen.Current;
                    Match error = Regex.Match(html, @"<p\b[^>]*class=""error""[^>]*>(.*?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (error.Success) screen.WriteLine("Sign-in: " + WebUtility.HtmlDecode(Regex.Replace(error.Groups[1].Value, "<[^>]*>", "")).Trim());
                    screen.WriteLine("Sign-in page: " + url);

                    string user, password;
                    if (!settingsTried && User != null && Password != null)
                    {
                        user = User;
                        password = Password;
                        screen.WriteLine("User name: " + user);
                    }
                    else
                    {
                        user = await screen.ReadLineAsync("User name: ", false).ConfigureAwait(false);
                        if (user == null) return Cancelled();
                        password = await screen.ReadLineAsync("Password: ", true).ConfigureAwait(false);
                        if (password == null) return Cancelled();
                    }
                    settingsTried = true;

                    var fields = new List<KeyValuePair<string, string>>();
                    // Each input that has a value attribute is posted: checkboxes and radio
                    // buttons whether checked or not, and every submit button. Select and textarea
                    // fields are never posted. A browser, by contrast, posts only checked boxes
                    // and the one submit button pressed, and it does post selects and textareas.
                    foreach (Match input in Regex.Matches(form.Groups[1].Value, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
                    {
                        string name = Attribute(input.Value, "name");
                        if (string.IsNullOrEmpty(name) || name == "username" || name == "password") continue;
                        string type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                        if (type == "hidden" || Attribute(input.Value, "value") != null)
                            fields.Add(new KeyValuePair<string, string>(name, Attribute(input.Value, "value") ?? ""));
                    }
                    fields.Add(new KeyValuePair<string, string>("username", user));
                    fields.Add(new KeyValuePair<string, string>("password", password));

                    string action = Attribute(form.Value.Substring(0, form.Value.IndexOf('>') + 1), "action");
                    url = string.IsNullOrEmpty(action) ? url : new Uri(url, action);
                    response = await client.PostAsync(url, new FormUrlEncodedContent(fields), cancellationToken).ConfigureAwait(false);
                }
                return new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = "Too many pages without reaching " + options.EndUrl };
            }
        }

        private static BrowserResult Cancelled() => new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = "No input for the sign-in page." };

        private static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            return WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        }
    }
}
