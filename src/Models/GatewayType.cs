/*
 * Gateway hardware model with its manufacturer, model and a float price.
 */
using System;

namespace SymeVex.Models
{
  public class GatewayType
    {
        public Guid GatewayTypeId { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public float GatewayPrice { get; set; }
    }
}
