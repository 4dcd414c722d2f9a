/*
 * Declares internal async reading queries for a sensor: readings at a given date and time, a
 * temperature cable variant, and the latest reading. It also declares submission of new reading
 * requests, which returns a list of requests.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SymeVex.Models;

namespace SymeVex.Interfaces
{
    interface IReadingService
    {
        Task<List<Reading>> GetVesselReadings(string sensorId, DateTime dateTime);
        
        Task<List<Reading>> GetVesselTempCableReadings(string sensorId, DateTime dateTime);

        Task<List<Reading>> GetSensorLatestReading(string sensorId);

        Task<List<NewReadingRequest>> NewReadingRequest(List<NewReadingRequest> newReadingRequests);
    }
}
