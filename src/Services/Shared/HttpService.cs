/*
 * Sends authenticated GET, PUT and POST requests to Constants.ApiUri and turns the JSON replies
 * into objects. All three verbs follow the same path: they return null if there is no access
 * token, set the bearer header from Settings.AccessToken, send the request, then pass the response
 * to ProcessResponse. A null result can therefore mean no token, an exception, a failed status or
 * a 401.
 */
using SymeVex.Interfaces;
using SymeVex.Views;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SymeVex.Services.Shared
{
    public class HttpService : IHttpService
    {
        private readonly HttpClient _httpClient;
        private IAuthService _authService;

        public HttpService()
        {
            _authService = Xamarin.Forms.DependencyService.Get<IAuthService>();

            // One HttpClient serves every request from this instance, so its default headers are
            // shared by calls running at the same time.
            _httpClient = new HttpClient
            {
                BaseAddress = new System.Uri(Constants.ApiUri)
            };
        }

        public async Task<TObject> GetAsync<TObject>(string urlExtension) where TObject : class
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Settings.AccessToken))
                {
                    return null;
                }

                // The header is set again before each request, so a token stored after login or
                // refreshed in Settings is picked up without creating a new client.
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

                var response = await _httpClient.GetAsync(urlExtension);

                return await ProcessResponse<TObject>(response);
            }
            catch
            {
                return null;
            }
        }

        public async Task<TObject> PutAsync<TObject>(string urlExtension, StringContent content) where TObject : class
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Settings.AccessToken))
                {
                    return null;
                }

                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

                var response = await _httpClient.PutAsync(urlExtension, content);

                return await ProcessResponse<TObject>(response);
            }
            catch
            {
                return null;
            }
        }

        public async Task<TObject> PostAsync<TObject>(string urlExtension, StringContent content) where TObject : class
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Settings.AccessToken))
                {
                    return null;
                }

                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

                var response = await _httpClient.PostAsync(urlExtension, content);

                return await ProcessResponse<TObject>(response);
            }
            catch
            {
                return null;
            }
        }

        private static async Task<TObject> ProcessResponse<TObject>(HttpResponseMessage result) where TObject : class
        {
            // A 401 clears App.CurrentUser and switches to LoginView, unless the current main
            // page's Title is already "Login", which avoids replacing the login page with a new
            // one.
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (Xamarin.Forms.Application.Current.MainPage.Title != "Login")
                {
                    App.CurrentUser = null;
                    Xamarin.Forms.Application.Current.MainPage = new LoginView();
                }
                return null;
            }

            if (!result.IsSuccessStatusCode)
            {
                // Any other failing status is shown to the user with its reason phrase before the
                // method returns null.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Request failed", result.ReasonPhrase, "OK");
                return null;
            }

            // Calling .Result blocks until the body has been read, instead of awaiting it.
            var resultString = result.Content.ReadAsStringAsync().Result;

            // An empty body deserializes to null.
            return JsonConvert.DeserializeObject<TObject>(resultString);
        }
    }
}
