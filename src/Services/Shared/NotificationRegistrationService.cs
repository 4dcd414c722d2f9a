/*
 * Registers and deregisters this device for push notifications with the backend installations
 * endpoint, using its own HttpClient and a bearer token. SecureStorage holds the last registered
 * push channel and the tag list, and a cached token marks the device as registered.
 * RefreshRegistrationAsync re-sends the cached tags when the platform token has changed. The
 * platform device service is resolved lazily from NotificationServiceContainer, so it must be
 * registered there before any method here needs it.
 */
using SymeVex.Models;
using SymeVex.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SymeVex.Services.Shared
{
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        const string RequestUrl = "api/MobilePushNotification/installations";
        const string CachedDeviceTokenKey = "cached_device_token";
        const string CachedTagsKey = "cached_tags";

        readonly HttpClient _client;

        IDeviceInstallationService _deviceInstallationService;

        public NotificationRegistrationService()
        {
            _client = new HttpClient();
            _client.BaseAddress = new Uri(Constants.ApiUri);
        }

        /// <summary>
        /// Resolved on first use and then kept. Resolve throws KeyNotFoundException if nothing was
        /// registered for the type.
        /// </summary>
        IDeviceInstallationService DeviceInstallationService =>
            _deviceInstallationService ??
            (_deviceInstallationService = NotificationServiceContainer.Resolve<IDeviceInstallationService>());

        public async Task DeregisterDeviceAsync()
        {
            // Only a cached token counts as registered, so a device with nothing cached skips the
            // DELETE call entirely.
            var isRegistered = await SecureStorage.GetAsync(CachedDeviceTokenKey).ConfigureAwait(false) != null;
            if (!isRegistered)
            {
                return;
            }

            var deviceId = DeviceInstallationService?.GetDeviceId();
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                throw new Exception("Unable to resolve an ID for the device.");
            }

            await SendAsync(HttpMethod.Delete, $"{RequestUrl}/{deviceId}").ConfigureAwait(false);

            // The cache entries are removed only after the DELETE succeeds. A failed request
            // throws from EnsureSuccessStatusCode and leaves them in place.
            SecureStorage.Remove(CachedDeviceTokenKey);
            SecureStorage.Remove(CachedTagsKey);
        }

        public async Task RegisterDeviceAsync(params string[] tags)
        {
            var deviceInstallation = DeviceInstallationService?.GetDeviceInstallation(tags);
            // Appends a userId tag for the current user. The tags cached below are the caller's
            // tags array, so a refresh adds this tag again from App.CurrentUser.
            deviceInstallation?.Tags.Add("userId:" + App.CurrentUser.Id);

            await SendAsync(HttpMethod.Put, RequestUrl, deviceInstallation).ConfigureAwait(false);

            // The cache is written only after the PUT succeeds, so a failed registration leaves
            // the previous values.
            await SecureStorage.SetAsync(CachedDeviceTokenKey, deviceInstallation?.PushChannel).ConfigureAwait(false);
            await SecureStorage.SetAsync(CachedTagsKey, JsonConvert.SerializeObject(tags));
        }

        public async Task RefreshRegistrationAsync()
        {
            var cachedToken = await SecureStorage.GetAsync(CachedDeviceTokenKey).ConfigureAwait(false);
            var cachedTags = await SecureStorage.GetAsync(CachedTagsKey).ConfigureAwait(false);

            // If token hasn't changed then there is nothing to do.
            if (string.IsNullOrWhiteSpace(cachedToken) ||
                string.IsNullOrWhiteSpace(cachedTags) ||
                string.IsNullOrWhiteSpace(DeviceInstallationService.Token) ||
                cachedToken == DeviceInstallationService.Token)
            {
                return;
            }

            // Tags come back in the form RegisterDeviceAsync cached them, a JSON string array.
            var tags = JsonConvert.DeserializeObject<string[]>(cachedTags);

            // Refresh registration with server.
            await RegisterDeviceAsync(tags);
        }

        async Task SendAsync<T>(HttpMethod requestType, string requestUri, T payload)
        {
            // Serialization is done in an asynchronous task to avoid blocking the main thread.
            string serializedContent = null;
            // Json.NET serializes a null payload to the text null, which is still sent as a body.
            await Task.Run(() => serializedContent = JsonConvert.SerializeObject(payload)).ConfigureAwait(false);

            await SendAsync(requestType, requestUri, serializedContent);
        }

        async Task SendAsync(HttpMethod requestType, string requestUri, string jsonRequest = null)
        {
            // The header is reset before each request, so every send carries the current
            // Settings.AccessToken.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

            // The request URL is the base address text followed directly by the relative path.
            var request = new HttpRequestMessage(requestType, new Uri(string.Format("{0}{1}", _client.BaseAddress, requestUri)));

            if (jsonRequest != null)
            {
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
            }

            var response = await _client.SendAsync(request).ConfigureAwait(false);

            // Any non-success status throws HttpRequestException, which propagates to the public
            // callers.
            response.EnsureSuccessStatusCode();
        }
    }
}
