/*
 * Wraps the reading endpoints of the shared HTTP service. Three GET calls place a sensor ID in the
 * URL path, and two of them also add a timestamp. One POST sends a batch of new-reading requests.
 * Each method returns whatever IHttpService deserializes, with no further checks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SymeVex.Interfaces;
using SymeVex.Models;
using SymeVex.Services.Interfaces;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SymeVex.Services.Components
{
    class ReadingService : IReadingService
    {
        private readonly IHttpService _httpService;
        public ReadingService()
        {
            _httpService = DependencyService.Get<IHttpService>();
        }

        public async Task<List<Reading>> GetVesselReadings(string sensorId, DateTime dateTime)
        {
            // The timestamp goes into the path using the custom format string shown. The DateTime
            // is used as passed, with no time-zone conversion here.
            return await _httpService.GetAsync<List<Reading>>($"api/vessel/GetVesselReadings/{sensorId}/{dateTime:yyy-MM-ddTHH:mm:ss.fff}");
        }

        public async Task<List<Reading>> GetVesselTempCableReadings(string sensorId, DateTime dateTime)
        {
            return await _httpService.GetAsync<List<Reading>>($"api/vessel/GetVesselTempCableReadings/{sensorId}/{dateTime:yyy-MM-ddTHH:mm:ss.fff}");
        }

        public async Task<List<Reading>> GetSensorLatestReading(string sensorId)
        {
            return await _httpService.GetAsync<List<Reading>>($"api/vessel/GetSensorLatestReading/{sensorId}");
        }

        /// <summary>
        /// The whole list is serialized as one JSON array body, and the list the server returns is
        /// passed back to the caller.
        /// </summary>
        public async Task<List<NewReadingRequest>> NewReadingRequest(List<NewReadingRequest> newReadingRequests)
        {
            var content = new StringContent(JsonConvert.SerializeObject(newReadingRequests), Encoding.UTF8, "application/json");

            return await _httpService.PostAsync<List<NewReadingRequest>>($"api/reading/requestnewreadings", content);
        }
    }
}
