/*
 * Declares generic async GET, PUT and POST calls addressed by a URL extension, with string bodies
 * for PUT and POST, each returning a reference type T.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace SymeVex.Interfaces
{
    public interface IHttpService
    {
        Task<T> GetAsync<T>(string urlExtension) where T : class;

        Task<T> PutAsync<T>(string urlExtension, StringContent content) where T : class;

        Task<T> PostAsync<T>(string urlExtension, StringContent content) where T : class;
    }
}
