/*
 * Declares conversions of a value between named units for distance, volume, density and mass. Mass
 * conversion can go to or from pounds and can carry a bushel unit and value.
 */
namespace SymeVex.Interfaces
{
    public interface IConversionService
    {
        double ConvertDistance(string from, string to, double value);

        double ConvertVolume(string from, string to, double value);

        double ConvertDensity(string from, string to, double value);

        /// <summary>
        /// bushelUnit and bushelValue default to null and 0 for calls that pass no bushel data.
        /// </summary>
        double ConvertMass(string from, string to, double value, string bushelUnit = null, double bushelValue = 0);

        double MassToPounds(string from, double value, string bushelUnit, double bushelValue);

        double MassFromPounds(string to, double value, string bushelUnit, double bushelValue);


    }
}
