/*
 * Holds shared label strings, default item arrays and window dimensions as public mutable fields.
 */
using SymeVex.Models;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SymeVex.Services.Shared
{
    public class UtilityService
    {
        public string RationOrMaterial;
        public string VesselOrFeedBin;
        public string RationMaterialGridName;
        public string RationMaterialGridToken;
        public string FeedMillOrVendor;
        public string SiteOrFarm;

        public object[] DefaultRationOrMaterialItem;
        public object[] DefaultVesselOrFeedBinItem;
        public object[] DefaultFeedMillOrVendorItem;
        public object[] DefaultSiteOrFarmItem;
        public double WindowWidth;
        public double WindowHeight;

        /// <summary>
        /// The only constructor is private, so instances can be created only from inside this
        /// class.
        /// </summary>
        private UtilityService()
        {
        }        
    }
}
