/*
 * Declares vessel operations: async loading of vessels and of a sensor's readings at a chosen
 * time, and picking the latest of a reading list given a temperature cable flag. It also declares
 * checks for temperature cable sensors, loading temperature cable readings for a vessel, and
 * filling display values for a quick view vessel group.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;
using SymeVex.Models.Vessel;

namespace SymeVex.Interfaces
{
    public interface IVesselService
    { 
        Task<List<Vessel>> GetVessels();
        
        Reading GetLatestReading(List<Reading> readings, bool IsTempCableSensor);

        bool HasOnlyTempCableSensors(Vessel vessel);

        bool HasTempCableSensors(Vessel vessel);

        Task GetTempCableReadings(Vessel vessel);

        void GetDisplayValueForAreas(QuickViewVesselGroup vesselGroup);

        Task<List<Reading>> GetVesselReadingsOnSelectedDttm(DateTime selectedDttm, string sensorId);
    }
}
