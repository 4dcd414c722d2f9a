/*
 * Sends user-related API calls through the HTTP service from the Xamarin DependencyService. It
 * fetches the user whose id is stored in Settings, sends an updated user, and records a mobile
 * login together with the device platform. Each request body is serialized to UTF-8 JSON and sent
 * with PUT.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SymeVex.Interfaces;
using SymeVex.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SymeVex.Services.Components
{
    public class UserService : IUserService
    {
        readonly IHttpService _httpService;
        public UserService()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<User> GetCurrentUser()
        {
            return await _httpService.GetAsync<User>($"api/user/getuserbyid/{Settings.CurrentUserId}");
        }

        public async Task<User> UpdateUser(User user)
        {
            var content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            return await _httpService.PutAsync<User>($"api/user/updateuser", content);
        }

        public async void UpdateMobileLogin(string userId)
        {
            var content = new StringContent(JsonConvert.SerializeObject(userId), Encoding.UTF8, "application/json");
            // The flag is true only on iOS; Android and every other platform send false. It goes
            // into the URL path after the user id.
            var isIos = Device.RuntimePlatform switch
            {
                Device.iOS => true,
                Device.Android => false,
                _ => false,
            };
            await _httpService.PutAsync<User>($"api/user/UpdateMobileLogin/{userId}/{isIos}", content);
        }
    }
}
