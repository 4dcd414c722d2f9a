/*
 * Declares an internal async call that returns the list of materials.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    interface IMaterialService
    {
        Task<List<Material>> GetMaterials();
    }
}
