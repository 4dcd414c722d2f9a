/*
 * Declares async loading of all saved quick view card settings and saving of one card's settings,
 * which returns a settings object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models.QuickView;

namespace SymeVex.Interfaces
{
    public interface IStatePersistentService
    {
        Task<List<QuickViewCardSettings>> GetQuickViewCardSettings();

        Task<QuickViewCardSettings> SaveQuickViewCardSettings(QuickViewCardSettings cardSettings);
    }

   
}
