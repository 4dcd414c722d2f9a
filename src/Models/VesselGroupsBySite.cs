/*
 * Pairs a site name with its quick-view vessel groups; the constructor stores both arguments as
 * given, and the list is not copied.
 */
using System.Collections.Generic;
using SymeVex.ViewModels;

namespace SymeVex.Models
{
    public class VesselGroupsBySite
    {

        public string SiteName { get; set; }
        
        public List<QuickViewVesselGroup> Groups { get; set; }

        public VesselGroupsBySite(string siteName, List<QuickViewVesselGroup> listOfGroup)
        {
            SiteName = siteName;
            Groups = listOfGroup;
        }

    }
}
