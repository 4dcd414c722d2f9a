/*
 * Loads and saves quick-view card settings through the shared HTTP service. The read takes the
 * user from App.CurrentUser. The save posts one settings object and returns the server's copy.
 */
using SymeVex.Interfaces;
using SymeVex.Models.QuickView;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SymeVex.Services.Shared
{
    public class StatePersistenceService : IStatePersistentService
    {
        private readonly IHttpService _httpService;

        public StatePersistenceService()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<List<QuickViewCardSettings>> GetQuickViewCardSettings()
        {
            // App.CurrentUser must be set, because its Id forms the route, so settings are read
            // for the signed-in user.
            return await _httpService.GetAsync<List<QuickViewCardSettings>>($"api/QuickView/GetQuickViewSettingsByUserId/{App.CurrentUser.Id}");
        }

        public async Task<QuickViewCardSettings> SaveQuickViewCardSettings(QuickViewCardSettings cardSettings)
        {
            // Each call sends one card's settings, serialized as a JSON object.
            var content = new StringContent(JsonConvert.SerializeObject(cardSettings), Encoding.UTF8, "application/json");

            return await _httpService.PostAsync<QuickViewCardSettings>($"api/QuickView/SaveQuickViewSetting", content);
        }
    }    
}
