/*
 * Fetches the materials for the selected account and returns them sorted by material name. Some
 * users may see child accounts; when such a user has "All Accounts" selected, App.AccountIds is
 * posted to a parent-account endpoint. Every other case asks for one account's materials by its
 * ID. The method reads App.CurrentAccount and App.AccountIds, so the account list must be loaded
 * and an account chosen before it runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Services.Interfaces;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;

namespace SymeVex.Services.Components
{
    public class MaterialService : IMaterialService
    {
        private readonly IHttpService _httpService;
        public MaterialService()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<List<Material>> GetMaterials()
        {
            List<Material> materials = new List<Material>();
            if (App.CurrentUser.Account.Children?.Count > 0 && (App.IsAdmin || App.HasViewChildrenAccountsPermission))
            {
                if (App.CurrentAccount.AccountId == "All Accounts")
                {
                    // App.AccountIds, filled by AccountService.GetAccounts, is sent as a JSON
                    // array body.
                    var content = new StringContent(JsonConvert.SerializeObject(App.AccountIds), Encoding.UTF8, "application/json");

                    materials = await _httpService.PostAsync<List<Material>>($"api/material/GetMaterialsForParentAccount", content);
                }
                else
                {
                    materials = await _httpService.GetAsync<List<Material>>($"api/material/getmaterialsbyaccountid/{App.CurrentAccount.AccountId}");
                }
            }
            else
            {
                materials = await _httpService.GetAsync<List<Material>>($"api/material/getmaterialsbyaccountid/{App.CurrentAccount.AccountId}");
            }            

            // Null or empty results are returned as they came, null included, so callers must
            // handle a null list.
            if (materials == null || materials?.Count == 0)
            {
                return materials;
            }

            materials = materials.OrderBy(material => material.MaterialName).ToList();

            return materials;
        }
    }
}
