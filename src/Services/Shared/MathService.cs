/*
 * Models a storage vessel's geometry and converts a sensor-to-surface distance into a stored
 * volume, and back again. GetVesselCalculation copies the vessel's dimensions into public fields
 * and then derives cone heights, radii, sensor offsets, MaxMeasurement and MaxVolume. Every other
 * method reads those fields, so it must run first and again whenever the vessel changes.
 * CalculateVesselVolume picks a per-type formula that sums frustum, cylinder, box and prismoid
 * sections up to the fill level. CalculateDistance runs the other way, turning an alert value
 * given as a length or a mass into a sensor distance.
 */
using SymeVex.Models;
using SymeVex.Models.Vessel;
using System;

namespace SymeVex.Services.Shared
{
    public class MathService
    {
        public Reading Reading;
        public Reading LatestDashboardReading;
        public double BottomTransitionHeight;
        public double TopTransitionHeight;
        public double BottomOpeningRadius;
        public double CylinderRadius;
        public double StraightWall;
        public double SensorHeightFromCylinder;
        public double DistanceFromWall;
        public double TopConeHypo;
        public double MaxVolume;
        public double TopOpeningRadius;
        public bool IsDashboard;
        public double MaxMeasurement;
        public double Diameter;
        public double Length;
        public double Width;
        public double BottomOpeningWidth;
        public double BottomOpeningLength;
        public double BottomChuteHeight;
        public double BottomOpening;
        public double TopOpening;
        public double TopConeAngle;
        public double BottomConeAngle;
        public double ChuteBottomAngleInRadian;
        public double SensorPosition;
        /// <summary>
        /// Divisor CalculateDistance uses when no material is given. This class never assigns it,
        /// so callers must set it; left at 0, the division yields an infinite or NaN volume.
        /// </summary>
        public double DefaultDensity;

        private UtilityService _utilityService;
        private readonly ConversionService _conversionService;

        /// <summary>
        /// Only CalculateDistance uses the conversion service.
        /// </summary>
        public MathService(UtilityService utilityService, ConversionService conversionService)
        {
            _utilityService = utilityService;
            _conversionService = conversionService;
        }

        /// <summary>
        /// Each call overwrites the geometry fields from the given vessel. ChuteBottomAngleInRadian
        /// is set only for "Rectangular Chute Bottom" vessels; for other types it keeps its earlier
        /// value.
        /// </summary>
        public void GetVesselCalculation(Vessel vessel)
        {
            //Beginning calculations
            TopConeAngle = vessel.TopConeAngle;
            BottomConeAngle = vessel.BottomConeAngle;
            Diameter = vessel.Diameter;
            // A zero StraightWall falls back to the vessel's Height, so straight-sided vessels can
            // supply just a height.
            StraightWall = vessel.StraightWall != 0 ? vessel.StraightWall : vessel.Height;
            Length = vessel.Length;
            Width = vessel.Width;
            BottomOpeningWidth = vessel.BottomOpeningWidth;
            BottomOpeningLength = vessel.BottomOpeningLength;
            BottomChuteHeight = vessel.BottomChuteHeight;
            BottomOpening = vessel.BottomOpening;
            TopOpening = vessel.TopOpening;
            SensorPosition = vessel.SensorPosition;

            // Example: diameter 10, bottom opening 2 and bottom angle 60° give 4 × tan 60° ≈ 6.93
            // for the bottom cone. With StraightWall 12, the top transition sits at ≈ 18.93.
            BottomTransitionHeight = GetBottomTransitionHeight(Diameter, BottomOpening, BottomConeAngle);
            TopTransitionHeight = GetTopTransitionHeight(BottomTransitionHeight, StraightWall);
            if(vessel.VesselType == "Rectangular Chute Bottom")
            {
                ChuteBottomAngleInRadian = CalculateChuteWidthLengthAngle(Width, BottomOpeningWidth, BottomChuteHeight);
            }
            // The radii must be set before TopConeHypo and DistanceFromWall, which read them.
            BottomOpeningRadius = BottomOpening / 2;
            TopOpeningRadius = TopOpening / 2;
            CylinderRadius = Diameter / 2;
            TopConeHypo = GetTopConeHypo();
            DistanceFromWall = GetDistanceFromWall();
            // For these types the configured SensorPosition is used directly as the sensor's
            // horizontal distance from the wall. Other types keep the value projected from the
            // top-cone slope.
            if(vessel.VesselType == "Rectangular Chute Bottom" || 
                vessel.VesselType == "Vertical Cylinder" ||
                vessel.VesselType == "Vertical Cylindrical Cone Bottom" ||
                vessel.VesselType == "Rectangular" ||
                vessel.VesselType == "Rectangular Chute Bottom")
            {
                DistanceFromWall = SensorPosition;
            }
            else
            {
                DistanceFromWall = GetDistanceFromWall();
            }
            
            // These three steps depend on each other in this order: sensor height needs
            // DistanceFromWall, MaxMeasurement needs the sensor height, and MaxVolume needs
            // MaxMeasurement.
            SensorHeightFromCylinder = CalculateSensorHeightFromCylinder();
            MaxMeasurement = GetMaxMeasurement(vessel.VesselType);
            MaxVolume = CalculateMaxVolume(vessel.VesselType);
        }
        public double CalculateRectangularVolume(double height)
        {
            return height * Width * Length;
        }

        /// <summary>
        /// Prismoid formula h/6 × (A1 + 4·Amid + A2), with 4·Amid written as (l + l0)(w + w0).
        /// Example: a 4×4 inlet, a 2×2 outlet and height 3 give 3/6 × (16 + 36 + 4) = 28.
        /// </summary>
        public double CalculateTruncatedPyramidVolume(double length, double width, double outletLength, double outletWidth,double materialHeight)
        {
            double outletArea = outletLength * outletWidth;
            double inletArea = length * width;
            return (1.0 / 6.0) * materialHeight * (inletArea + ((length + outletLength) * (width + outletWidth)) + outletArea);
        }

        /// <summary>
        /// Returns, in radians, the chute wall's angle from vertical as atan(horizontal overhang /
        /// height). Example: width 10, outlet 2 and height 4 give atan(4/4) = π/4.
        /// </summary>
        public double CalculateChuteWidthLengthAngle(double widthLength, double outletWidthLength, double chuteHeight)
        {
            return (Math.Atan((widthLength / 2 - outletWidthLength / 2) / chuteHeight));
        }

        /// <summary>
        /// Linear interpolation of the chute's width or length at a height above the outlet.
        /// Example: width 10, outlet 2, chute height 4 and material height 2 give 2 × 2 × (4/4) + 2
        /// = 6.
        /// </summary>
        public double MaterialHeightChuteWidthLength (double widthLength, double outletWidthLength, double materialHeight, double chuteHeight)
        {
            double minuend = widthLength / 2 - outletWidthLength / 2;
            return 2 * materialHeight * (minuend / chuteHeight) + outletWidthLength;
        }

        /// <summary>
        /// Reads ChuteBottomAngleInRadian, so it depends on GetVesselCalculation having run for a
        /// chute-bottom vessel. An angle of 0 divides by tan 0.
        /// </summary>
        public double GetChuteBottomMeasurableDistance(double sensorPosition)
        {
            return sensorPosition / Math.Tan(ChuteBottomAngleInRadian);
        }

        public double GetBottomTransitionHeight(double diameter, double bottomOpening, double bottomConeAngle)
        {
            // The cone angle is measured from horizontal: height = horizontal run × tan(angle).
            return (diameter / 2 - bottomOpening / 2) * Math.Tan(ConvertToRadians(bottomConeAngle));
        }

        public double GetTopTransitionHeight(double bottomTransitionHeight, double straightWall)
        {
            return bottomTransitionHeight + straightWall;
        }

        public double ConvertToRadians(double angle)
        {
            return ((Math.PI / 180) * angle);
        }

        public double CalculateTruncatedConeVolume(double radius1, double radius2, double height)
        {
            // Frustum volume πh/3 × (r1² + r1·r2 + r2²). Equal radii reduce it to a cylinder, and
            // a zero radius to a plain cone.
            return (Math.PI / 3) * ((Math.Pow(radius1, 2)) + radius1 * radius2 + Math.Pow(radius2, 2)) * height;
        }

        public double CalculateVerticalCylinderVolume(double radius, double height)
        {
            return (Math.PI) * (Math.Pow(radius, 2)) * height;
        }

        public double CalculateBottomHeightRadius(double materialHeight)
        {
            // Surface radius at a fill height inside the bottom cone; tan(90° − angle) is the
            // outward run per unit of rise. Example: opening radius 1, angle 45° and height 2 give
            // 1 + 1 × 2 = 3.
            return BottomOpeningRadius + Math.Tan(ConvertToRadians(90) - ConvertToRadians(BottomConeAngle)) * materialHeight;
        }

        public double CalculateTopHeightRadius(double materialHeight)
        {
            // Mirrors the bottom-cone case: the radius shrinks from CylinderRadius as the fill
            // rises into the top cone.
            return CylinderRadius - Math.Tan(ConvertToRadians(90) - ConvertToRadians(TopConeAngle)) * materialHeight;
        }

        public double CalculateCylinderFillingHeight(double distance)
        {
            // Fill height inside the cylinder is the total depth minus the empty space minus the
            // bottom cone. A NaN cone height counts as 0.
            return MaxMeasurement - distance - (double.IsNaN(BottomTransitionHeight) ? 0 : BottomTransitionHeight);
        }

        public double CalculateSensorHeightFromCylinder()
        {
            // Height of the sensor above the cylinder top, along the top-cone slope.
            return DistanceFromWall * (Math.Tan(ConvertToRadians(TopConeAngle)));
        }

        /// <summary>
        /// Total depth from the sensor to the vessel bottom for each type. An unrecognized type
        /// gives 0, which CalculateVesselVolume then treats as empty for any distance of 0 or more.
        /// </summary>
        public double GetMaxMeasurement(string vesselType)
        {
            if (vesselType == "Feed Bin" || vesselType == "Vertical Cylindrical Cone Top Bottom")
            {
                return BottomTransitionHeight + StraightWall + SensorHeightFromCylinder;
            }
            else if (vesselType == "Vertical Cylindrical Cone Top")
            {
                return StraightWall + SensorHeightFromCylinder;
            }
            else if (vesselType == "Vertical Cylindrical Cone Bottom")
            {
                return BottomTransitionHeight + StraightWall;
            }
            else if (vesselType == "Vertical Cylinder")
            {
                return StraightWall;
            }
            else if (vesselType == "Rectangular")
            {
                return StraightWall;
            }
            else if (vesselType == "Rectangular Chute Bottom")
            {
                return BottomChuteHeight + StraightWall;
            }
            else
            {
                return 0;
            }
        }

        public double GetDistanceFromWall()
        {
            // Horizontal projection of the slant length left after SensorPosition is subtracted
            // from TopConeHypo.
            return (TopConeHypo - SensorPosition) * Math.Cos(ConvertToRadians(TopConeAngle));
        }

        public double GetTopConeHypo()
        {
            // Slant length of the top cone: the radial gap between the cylinder and the top
            // opening, divided by the cosine of the top angle.
            return (CylinderRadius - TopOpeningRadius) / Math.Cos(ConvertToRadians(TopConeAngle));
        }

        public double CalculateMaxVolume(string vesselType)
        {
            // Capacity is the sum of each type's sections; an unrecognized type gives NaN.
            if (vesselType == "Feed Bin" || vesselType == "Vertical Cylindrical Cone Top Bottom")
            {
                // The top frustum counts only up to the sensor. For these types MaxMeasurement −
                // TopTransitionHeight equals SensorHeightFromCylinder.
                double distanceFromTopTransDist = MaxMeasurement - TopTransitionHeight;
                return CalculateTruncatedConeVolume(BottomOpeningRadius, CylinderRadius, BottomTransitionHeight) +
                    CalculateVerticalCylinderVolume(CylinderRadius, StraightWall) +
                    CalculateTruncatedConeVolume(CylinderRadius, TopOpeningRadius, distanceFromTopTransDist);
            }
            else if (vesselType == "Vertical Cylindrical Cone Top")
            {
                double topConeHeight = MaxMeasurement - StraightWall;
                return CalculateVerticalCylinderVolume(CylinderRadius, StraightWall)
                    + CalculateTruncatedConeVolume(CylinderRadius, TopOpeningRadius, topConeHeight);
            }
            else if (vesselType == "Vertical Cylindrical Cone Bottom")
            {
                return CalculateTruncatedConeVolume(BottomOpeningRadius, CylinderRadius, BottomTransitionHeight)
                    + CalculateVerticalCylinderVolume(CylinderRadius, StraightWall);
            }
            else if (vesselType == "Vertical Cylinder")
            {
                return CalculateVerticalCylinderVolume(CylinderRadius, StraightWall);
            }
            else if (vesselType == "Rectangular")
            {
                return CalculateRectangularVolume(StraightWall);
            }
            else if (vesselType == "Rectangular Chute Bottom")
            {
                return CalculateRectangularVolume(StraightWall) + 
                    CalculateTruncatedPyramidVolume(Length, Width, BottomOpeningLength, BottomOpeningWidth, BottomChuteHeight);
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// distance runs from the sensor down to the material surface, so fill height is
        /// MaxMeasurement − distance.
        /// </summary>
        public double CalculateVesselVolume(double distance, Vessel vessel)
        {
            var volume = 0.0;

            // tank is empty (0%)
            if (distance >= MaxMeasurement)
            {
                volume = 0;
                return volume;
            }

            // tank is full (100%)
            if (distance <= 0)
            {
                volume = CalculateMaxVolume(vessel.VesselType);
                return volume;
            }

            // give volume
            if (vessel.VesselType == "Feed Bin" || vessel.VesselType == "Vertical Cylindrical Cone Top Bottom")
            {
                volume = GetVerticalCylindricalConeTopBottomVolume(distance);
            }
            else if (vessel.VesselType == "Vertical Cylindrical Cone Top")
            {
                volume = GetVerticalCylindricalConeTopVolume(distance);
            }
            else if (vessel.VesselType == "Vertical Cylindrical Cone Bottom")
            {
                volume = GetVerticalCylindricalConeBottomVolume(distance);
            }
            else if (vessel.VesselType == "Vertical Cylinder")
            {
                volume = CalculateVerticalCylinderVolume(CylinderRadius, MaxMeasurement - distance);
            }
            else if (vessel.VesselType == "Rectangular")
            {
                double materialHeight = MaxMeasurement - distance;
                volume = CalculateRectangularVolume(materialHeight);
            }
            else if (vessel.VesselType == "Rectangular Chute Bottom")
            {
                volume = GetRectangularChuteBottomVolume(distance);
            }
            // An unrecognized vessel type leaves the volume at 0.
            return volume;
        }

        /// <summary>
        /// Three zones, chosen by where the surface lies. Example: MaxMeasurement 20, bottom cone 5
        /// and straight wall 12 put distances of 15 or more in the cone, 3 up to 15 in the
        /// cylinder, and below 3 in the top cone. A distance of 10 gives the full cone plus a
        /// cylinder of height 20 − 10 − 5 = 5.
        /// </summary>
        public double GetVerticalCylindricalConeTopBottomVolume(double distance)
        {
            double radiusB;
            double heightA;
            if (distance >= MaxMeasurement - BottomTransitionHeight)
            {
                heightA = MaxMeasurement - distance;
                double radiusA = CalculateBottomHeightRadius(heightA);
                return CalculateTruncatedConeVolume(BottomOpeningRadius, radiusA, heightA);
            }
            else if (distance >= MaxMeasurement - BottomTransitionHeight - StraightWall)
            {
                double heightDC = CalculateCylinderFillingHeight(distance);
                return CalculateTruncatedConeVolume(BottomOpeningRadius, CylinderRadius, BottomTransitionHeight) +
                    (CalculateVerticalCylinderVolume(CylinderRadius, heightDC));
            }
            else
            {
                // Fill height above the cylinder top, where the radius narrows toward the opening.
                heightA = MaxMeasurement - distance - BottomTransitionHeight - StraightWall;
                radiusB = CalculateTopHeightRadius(heightA);
                return CalculateTruncatedConeVolume(BottomOpeningRadius, CylinderRadius, BottomTransitionHeight)
                    + (CalculateVerticalCylinderVolume(CylinderRadius, StraightWall))
                    + (CalculateTruncatedConeVolume(CylinderRadius, radiusB, heightA));
            }
        }

        public double GetVerticalCylindricalConeTopVolume(double distance)
        {
            double heightA, radiusB;
            // For this type MaxMeasurement is StraightWall + SensorHeightFromCylinder. A distance
            // of at least the sensor height therefore puts the surface inside the cylinder.
            if (distance >= SensorHeightFromCylinder)
            {
                heightA = MaxMeasurement - distance;
                return CalculateVerticalCylinderVolume(CylinderRadius, heightA);
            }
            else
            {
                heightA = MaxMeasurement - distance - StraightWall;
                radiusB = CalculateTopHeightRadius(heightA);
                return CalculateVerticalCylinderVolume(CylinderRadius, StraightWall) + (CalculateTruncatedConeVolume(CylinderRadius, radiusB, heightA));
            }
        }

        public double GetVerticalCylindricalConeBottomVolume(double distance)
        {
            double heightA, radiusB;
            // Here MaxMeasurement is BottomTransitionHeight + StraightWall, so a distance of at
            // least StraightWall puts the surface inside the cone.
            if (distance >= StraightWall)
            {
                heightA = MaxMeasurement - distance;
                radiusB = CalculateBottomHeightRadius(heightA);
                return CalculateTruncatedConeVolume(BottomOpeningRadius, radiusB, heightA);
            }
            else
            {
                heightA = CalculateCylinderFillingHeight(distance);
                return CalculateTruncatedConeVolume(BottomOpeningRadius, CylinderRadius, BottomTransitionHeight) + 
                    (CalculateVerticalCylinderVolume(CylinderRadius, heightA));
            }
        }

        public double GetRectangularChuteBottomVolume(double distance)
        {
            double heightDistance, surfaceWidth, surfaceLength;
            // Here MaxMeasurement is BottomChuteHeight + StraightWall, so a distance of at least
            // StraightWall puts the surface in the chute. The surface width and length are
            // interpolated before the prismoid volume is taken.
            if (distance >= StraightWall)
            {
                heightDistance = MaxMeasurement - distance;
                surfaceWidth = MaterialHeightChuteWidthLength(Width, BottomOpeningWidth, heightDistance, BottomChuteHeight);
                surfaceLength = MaterialHeightChuteWidthLength(Length, BottomOpeningLength, heightDistance, BottomChuteHeight);
                return CalculateTruncatedPyramidVolume(surfaceLength, surfaceWidth, BottomOpeningLength, BottomOpeningWidth, heightDistance);
            }
            else
            {
                // Above the chute the volume is the full chute plus a box of the remaining wall
                // height.
                heightDistance = StraightWall - distance;
                return CalculateTruncatedPyramidVolume(Length, Width, BottomOpeningLength, BottomOpeningWidth, BottomChuteHeight) + CalculateRectangularVolume(heightDistance);
            }
        }

        /// <summary>
        /// Without usingMass, the alert value is only converted to ft. With usingMass, the mass is
        /// converted to lb and divided by a density in lb/ft3, so targetMass then holds a volume. A
        /// vessel with a strapping chart returns 0. A volume at or above MaxVolume also returns 0,
        /// the full position.
        /// </summary>
        public double CalculateDistance(double alertValue, Vessel vessel, Material material, string alertValueUnit, bool metricUnit, bool usingMass)
        {
            if (!usingMass)
            {
                return _conversionService.ConvertDistance(alertValueUnit, "ft", alertValue);
            }
            else
            {
                double targetMeasurement = 0;
                double density;
                double targetMass = _conversionService.ConvertMass(alertValueUnit, "lb", alertValue, null, 0);

                if (vessel.UsingStrapping)
                {
                    if (vessel.UsingStrapping && !vessel.StrappingChart.MassOutput)
                    {
                        if (material != null)
                        {
                            density = _conversionService.ConvertDensity(material.DensityUnit, "lb/ft3", material.Density);
                            targetMass = targetMass / density;
                        }
                        else
                        {
                            targetMass = targetMass / DefaultDensity;
                        }
                    }
                    return 0;
                }
                else
                {
                    if (material != null)
                    {
                        density = _conversionService.ConvertDensity(material.DensityUnit, "lb/ft3", material.Density);
                        targetMass = targetMass / density;
                    }
                    else
                    {
                        targetMass = targetMass / DefaultDensity;
                    }
                }

                if (targetMass >= MaxVolume)
                {
                    return 0;
                }

                double candidateDistance;
                double lowerOuterCalculatedVolume;
                // Volume falls as distance grows. The search steps through whole units from 0 for
                // a step whose volumes bracket the target, then tenths within that step, then
                // hundredths. Example: volumes 500 at 3 and 400 at 4 with target 450 select i = 3.
                // The result is the first hundredth whose volume exceeds the target by less than
                // 0.5.
                for (int i = 0; i < MaxMeasurement; i++)
                {
                    candidateDistance = i;
                    double outerVolume = CalculateVesselVolume(candidateDistance, vessel);

                    // On the last step, i + 1 can pass MaxMeasurement, where the volume is 0, so
                    // small targets are still bracketed.
                    lowerOuterCalculatedVolume = CalculateVesselVolume(i + 1, vessel);

                    // Both comparisons are strict, so a target equal to a step's computed volume
                    // matches no bracket. If nothing matches, the method returns 0.
                    if (outerVolume > targetMass && targetMass > lowerOuterCalculatedVolume)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            candidateDistance = i + j / 10.0;
                            double innerVolume = CalculateVesselVolume(candidateDistance, vessel);

                            lowerOuterCalculatedVolume = CalculateVesselVolume(i + (j + 1) / 10.0, vessel);

                            if (innerVolume > targetMass && targetMass > lowerOuterCalculatedVolume)
                            {
                                for (int k = 0; k <= 10; k++)
                                {
                                    candidateDistance = (i + j / 10.0) + (k / 100.0);

                                    if (CalculateVesselVolume(candidateDistance, vessel) - targetMass < 0.5)
                                    {
                                        targetMeasurement = i + j / 10.0 + k / 100.0;
                                        return targetMeasurement;
                                    }
                                }
                            }
                        }
                    }
                }
                return targetMeasurement;
            }
        }
    }
}
