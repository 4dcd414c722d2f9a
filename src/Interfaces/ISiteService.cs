/*
 * Declares an async call that returns the list of sites.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    public interface ISiteService
    {
        Task<List<Site>> GetSites();
    }
}
