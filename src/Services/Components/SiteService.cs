/*
 * Loads the sites for the current account through the HTTP service from the DependencyService and
 * returns them sorted by site name. Which request is sent depends on static App state: the
 * signed-in user's child accounts, admin or child-view permission, and whether "All Accounts" is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SymeVex.Interfaces;
using SymeVex.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SymeVex.Services.Components
{
    public class SiteService : ISiteService
    {
        readonly IHttpService _httpService;

        public SiteService()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<List<Site>> GetSites()
        {
            var sites = new List<Site>();

            // All three checks must pass to post the whole App.AccountIds list as JSON; if any
            // fails, only the current account id's sites are fetched.
            if (App.CurrentUser.Account.Children?.Count > 0 && (App.IsAdmin || App.HasViewChildrenAccountsPermission) && App.CurrentAccount.AccountId == "All Accounts")
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(App.AccountIds), Encoding.UTF8, "application/json");

                sites = await _httpService.PostAsync<List<Site>>($"api/site/GetAllSitesForParentAccount", content);
            }
            else
            {
                sites = await _httpService.GetAsync<List<Site>>($"api/site/getsitesbyaccountid/{App.CurrentAccount.AccountId}");
            }

            // A null or empty result is returned as it is, so callers can receive null.
            if (sites == null || sites?.Count == 0)
                return sites;

            sites = sites.OrderBy(s => s.SiteName).ToList();

            return sites;
        }
    }
}
