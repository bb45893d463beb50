/*
 * Converts golf shot records between the Shot model and the TFlightData payload, in both
 * directions, through one two-way converter. Going to TFlightData copies Shot properties field by
 * field into a new object. Going back asks DataEntry for the Shot matching the payload's esnShotId
 * and overwrites its properties from the payload. It also sets several fields to fixed values and
 * derives the total distance.
 */
using System;
using Data;
using UnityEngine;

namespace Converters
{
    /// <summary>
    /// Pairs two opposite Convert overloads so that a single subclass handles both directions of a
    /// mapping, told apart only by the parameter type.
    /// </summary>
    abstract class Converter<U, V>
    {
        public abstract U Convert(V source);
        public abstract V Convert(U source);

        
    }

    class ShotFlightDataConverter : Converter<Shot, TFlightData>
    {
        /// <summary>
        /// Builds a fresh TFlightData on every call and writes nothing back to the Shot.
        /// </summary>
        public override TFlightData Convert(Shot shot)
        {
            // HorizontalLaunchAngle feeds both horizontalAngle and side, but the reverse direction
            // reads only side. isLefty is true only when Dexterity is exactly "L", so any other
            // value, including lowercase or empty, reads back as "R". TotalDistance, HoleNumber
            // and IsFavorite are not carried over.
            TFlightData flightData = new TFlightData
            {
                esnShotId = shot.Id,
                backSpin = shot.BackSpin,
                totalSpeedMPH = shot.BallSpeed,
                launchAngle = shot.VerticalLaunchAngle,
                horizontalAngle = shot.HorizontalLaunchAngle,
                side = shot.HorizontalLaunchAngle,
                descentAngle = shot.DescentAngle,
                sideSpin = shot.SideSpin,
                clubSpeed = shot.ClubHeadSpeed,
                clubSpeedConfidence = shot.ClubHeadSpeedConfidence,
                carry = shot.CarryDistance,
                roll = shot.RollDistance,
                offline = shot.Offline,
                maxHeight = shot.Altitude,
                smashFactor = shot.SmashFactor,
                attackAngle = shot.AngleOfAttack,
                dynamicLoft = shot.DynamicLoft,
                faceAngle = shot.FaceAngle,
                swingPath = shot.SwingPath,
                travelTime = shot.FlightTime,
                ClubInfo = shot.ClubInfo,
                dateOfHit = shot.ShotDate,
                isLefty = shot.Dexterity == "L",
                carryPosX = shot.CarryPosX,
                carryPosY = shot.CarryPosY,
                totalPosX = shot.TotalPosX,
                totalPosY = shot.TotalPosY,
                courseConditionId = shot.CourseConditionId,
                targetDistance = shot.TargetDistance,
                remoteId3p = shot.RemoteId3p,
                partnerId3p = shot.PartnerId3p,
                clubHeadSpeed3p = shot.ClubHeadSpeed3p,
                attackAngle3p = shot.AttackAngle3p,
                dynamicLoft3p = shot.DynamicLoft3p,
                swingPath3p = shot.SwingPath3p,
                faceToPath3p = shot.FaceAngle3p,
                weatherDataJson = shot.WeatherData,
                swingLength = shot.SwingLength,
                eventPlayer = shot.EventPlayer,
                eventPlayerEmail = shot.EventPlayerEmail
            };
            return flightData;
        }
        /// <summary>
        /// Returns the Shot that DataEntry yields for the payload id, with its properties replaced,
        /// rather than constructing one here.
        /// </summary>
        public override Shot Convert(TFlightData flightData)
        {
            Shot shot = DataEntry.GetInstance<Shot>(flightData.esnShotId);
            shot.BackSpin = flightData.backSpin;
            shot.BallSpeed = flightData.totalSpeedMPH;
            shot.VerticalLaunchAngle = flightData.launchAngle;
            shot.HorizontalLaunchAngle = flightData.side;
            shot.DescentAngle = flightData.descentAngle;
            shot.SideSpin = flightData.sideSpin;
            // Hole number, unit of measure, favorite flag and game start position get fixed values
            // no matter what the Shot held, so any earlier favorite mark on that Shot is cleared.
            shot.HoleNumber = 0;
            shot.UnitOfMeasure = "I";
            shot.ClubHeadSpeed = flightData.clubSpeed;
            shot.ClubHeadSpeedConfidence = flightData.clubSpeedConfidence;
            shot.CarryDistance = flightData.carry;
            shot.RollDistance = flightData.roll;
            // Total is recomputed rather than copied: for example, carry 200 plus roll 15 gives
            // 215.
            shot.TotalDistance = flightData.carry + flightData.roll;
            shot.Offline = flightData.offline;
            shot.Altitude = flightData.maxHeight;
            shot.SmashFactor = flightData.smashFactor;
            shot.AngleOfAttack = flightData.attackAngle;
            shot.DynamicLoft = flightData.dynamicLoft;
            shot.FaceAngle = flightData.faceAngle;
            shot.SwingPath = flightData.swingPath;
            shot.FlightTime = flightData.travelTime;
            shot.IsFavorite = false;
            shot.ClubInfo = flightData.ClubInfo;
            shot.ShotDate = flightData.dateOfHit;
            // Only a true isLefty maps to "L"; false always gives "R".
            shot.Dexterity = flightData.isLefty ? "L" : "R";
            shot.GameXStart = 0f;
            shot.GameYStart = 0f;
            shot.CarryPosX = flightData.carryPosX;
            shot.CarryPosY = flightData.carryPosY;
            shot.TotalPosX = flightData.totalPosX;
            shot.TotalPosY = flightData.totalPosY;
            shot.CourseConditionId = flightData.courseConditionId;
            shot.TargetDistance = flightData.targetDistance;
            shot.RemoteId3p = flightData.remoteId3p;
            shot.PartnerId3p = flightData.partnerId3p;
            shot.ClubHeadSpeed3p = flightData.clubHeadSpeed3p;
            shot.AttackAngle3p = flightData.attackAngle3p;
            shot.DynamicLoft3p = flightData.dynamicLoft3p;
            shot.SwingPath3p = flightData.swingPath3p;
            shot.FaceAngle3p = flightData.faceToPath3p;
            shot.WeatherData = flightData.weatherDataJson;
            shot.SwingLength = flightData.swingLength;
            shot.EventPlayer = flightData.eventPlayer;
            shot.EventPlayerEmail = flightData.eventPlayerEmail;
            return shot;
        }
    }
}
