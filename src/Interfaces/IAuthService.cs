/*
 * Declares async OIDC login and logout that return IdentityModel result objects, plus a
 * synchronous connectivity check.
 */
using IdentityModel.OidcClient;
using System.Threading.Tasks;

namespace SymeVex.Interfaces
{
    public interface IAuthService
    {
        Task<LoginResult> LoginAsync();

        Task<LogoutResult> LogoutAsync();

        bool HasNoConnection();
    }
}
