using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The standard club catalogue: one entry per ClubNamesOrder member, with the member name as club
/// id, a short club name, the club type the views switch on and a typical loft. Names and ids are
/// matched without regard to case.
/// </summary>
public static class Club
{
    private const string UndefinedType = "Undefined";
    private const string DriverType = "Driver";
    private const string WoodType = "Wood";
    private const string HybridType = "Hybrid";
    private const string IronType = "Iron";
    private const string WedgeType = "Wedge";
    private const string SandWedgeType = "Sand Wedge";
    private const string PutterType = "Putter";

    /// <summary>
    /// Localization key of a club name is this prefix plus the club id, e.g. ClubName_Iron7.
    /// </summary>
    private const string LocalizedNameKeyPrefix = "ClubName_";
    private const string HighresSpriteSuffix = "-highres";

    public static ClubInfo UndefinedClubInfo { get; } = Create(ClubNamesOrder.Undefined, "Undefined", UndefinedType, 0f);

    private static readonly ClubInfo[] Catalogue =
    {
        Create(ClubNamesOrder.Driver, "Driver", DriverType, 10.5f),
        Create(ClubNamesOrder.Wood2, "2W", WoodType, 13f),
        Create(ClubNamesOrder.Wood3, "3W", WoodType, 15f),
        Create(ClubNamesOrder.Wood4, "4W", WoodType, 16.5f),
        Create(ClubNamesOrder.Wood5, "5W", WoodType, 18f),
        Create(ClubNamesOrder.Wood6, "6W", WoodType, 19.5f),
        Create(ClubNamesOrder.Wood7, "7W", WoodType, 21f),
        Create(ClubNamesOrder.Wood8, "8W", WoodType, 23f),
        Create(ClubNamesOrder.Wood9, "9W", WoodType, 24f),
        Create(ClubNamesOrder.Hybrid1, "1H", HybridType, 14f),
        Create(ClubNamesOrder.Hybrid2, "2H", HybridType, 17f),
        Create(ClubNamesOrder.Hybrid3, "3H", HybridType, 19f),
        Create(ClubNamesOrder.Hybrid4, "4H", HybridType, 22f),
        Create(ClubNamesOrder.Hybrid5, "5H", HybridType, 25f),
        Create(ClubNamesOrder.Hybrid6, "6H", HybridType, 28f),
        Create(ClubNamesOrder.Hybrid7, "7H", HybridType, 31f),
        Create(ClubNamesOrder.Hybrid8, "8H", HybridType, 34f),
        Create(ClubNamesOrder.Hybrid9, "9H", HybridType, 37f),
        Create(ClubNamesOrder.Iron1, "1i", IronType, 16f),
        Create(ClubNamesOrder.Iron2, "2i", IronType, 18f),
        Create(ClubNamesOrder.Iron3, "3i", IronType, 20f),
        Create(ClubNamesOrder.Iron4, "4i", IronType, 23f),
        Create(ClubNamesOrder.Iron5, "5i", IronType, 26f),
        Create(ClubNamesOrder.Iron6, "6i", IronType, 29f),
        Create(ClubNamesOrder.Iron7, "7i", IronType, 33f),
        Create(ClubNamesOrder.Iron8, "8i", IronType, 37f),
        Create(ClubNamesOrder.Iron9, "9i", IronType, 41f),
        Create(ClubNamesOrder.PW, "PW", WedgeType, 46f),
        Create(ClubNamesOrder.GW, "GW", WedgeType, 50f),
        Create(ClubNamesOrder.SW, "SW", SandWedgeType, 56f),
        Create(ClubNamesOrder.LW, "LW", WedgeType, 60f),
        Create(ClubNamesOrder.W50, "50°", WedgeType, 50f),
        Create(ClubNamesOrder.W52, "52°", WedgeType, 52f),
        Create(ClubNamesOrder.W54, "54°", WedgeType, 54f),
        Create(ClubNamesOrder.W56, "56°", WedgeType, 56f),
        Create(ClubNamesOrder.W58, "58°", WedgeType, 58f),
        Create(ClubNamesOrder.W60, "60°", WedgeType, 60f),
        Create(ClubNamesOrder.W64, "64°", WedgeType, 64f),
        Create(ClubNamesOrder.Putter, "Putter", PutterType, 3f)
    };

    public static IReadOnlyCollection<ClubInfo> WoodInfos { get; } = OfTypes(DriverType, WoodType);
    public static IReadOnlyCollection<ClubInfo> HybridInfos { get; } = OfTypes(HybridType);
    public static IReadOnlyCollection<ClubInfo> IronInfos { get; } = OfTypes(IronType);
    public static IReadOnlyCollection<ClubInfo> WedgeInfos { get; } = OfTypes(WedgeType, SandWedgeType);

    private static readonly string[] Brands =
    {
        "Bridgestone", "Callaway", "Cleveland", "Cobra", "Honma", "Mizuno", "Odyssey", "Ping", "PXG",
        "Srixon", "TaylorMade", "Titleist", "Wilson"
    };

    /// <summary>
    /// Six colours for clubs in order of use, the same order as the bag-mapping report's club
    /// dots: white, orange, green, blue, yellow, magenta. Even indices are light and take dark
    /// text.
    /// </summary>
    private static readonly Color[] ClubColors =
    {
        new Color(1f, 1f, 1f),
        new Color(1f, 0.643f, 0f),
        new Color(0.6484375f, 0.98046875f, 0.2421875f),
        new Color(0.140625f, 0.72265625f, 0.98828125f),
        new Color(0.9921875f, 0.94921875f, 0.20703125f),
        new Color(0.86328125f, 0.2734375f, 0.72265625f)
    };

    /// <summary>
    /// Ranges by club type, each list ordered by rising MaxBallSpeed (mph); a shot takes the first
    /// entry whose MaxBallSpeed is not below its ball speed. Putters and undefined clubs have none.
    /// </summary>
    private static readonly Dictionary<string, Origin.OptimalShotRanges[]> ShotRangesByType =
        new Dictionary<string, Origin.OptimalShotRanges[]>
        {
            {
                DriverType, new[]
                {
                    new Origin.OptimalShotRanges(140f, 2600f, 3400f, 14f, 18f, 35f, 40f),
                    new Origin.OptimalShotRanges(160f, 2200f, 2900f, 12f, 16f, 34f, 39f),
                    new Origin.OptimalShotRanges(float.MaxValue, 1900f, 2500f, 10f, 14f, 33f, 38f)
                }
            },
            {
                WoodType, new[]
                {
                    new Origin.OptimalShotRanges(130f, 3500f, 4500f, 12f, 16f, 38f, 44f),
                    new Origin.OptimalShotRanges(150f, 3200f, 4200f, 11f, 15f, 37f, 43f),
                    new Origin.OptimalShotRanges(float.MaxValue, 2900f, 3800f, 10f, 13f, 36f, 42f)
                }
            },
            {
                HybridType, new[]
                {
                    new Origin.OptimalShotRanges(120f, 4500f, 5800f, 14f, 18f, 42f, 48f),
                    new Origin.OptimalShotRanges(140f, 4000f, 5200f, 12f, 16f, 41f, 47f),
                    new Origin.OptimalShotRanges(float.MaxValue, 3600f, 4600f, 10f, 14f, 40f, 46f)
                }
            },
            {
                IronType, new[]
                {
                    new Origin.OptimalShotRanges(100f, 7000f, 9000f, 20f, 26f, 48f, 53f),
                    new Origin.OptimalShotRanges(120f, 5500f, 7500f, 16f, 21f, 46f, 51f),
                    new Origin.OptimalShotRanges(float.MaxValue, 4000f, 5500f, 12f, 16f, 43f, 48f)
                }
            },
            {
                WedgeType, new[]
                {
                    new Origin.OptimalShotRanges(70f, 6000f, 8500f, 28f, 36f, 45f, 52f),
                    new Origin.OptimalShotRanges(90f, 8000f, 10500f, 25f, 32f, 48f, 54f),
                    new Origin.OptimalShotRanges(float.MaxValue, 8500f, 11000f, 22f, 28f, 49f, 55f)
                }
            }
        };

    public static string GetLocalizedClubName(string clubName)
    {
        // Names outside the catalogue, and names with no translation, are shown as they are.
        var clubInfo = GetClubInfoByName(clubName);
        if (clubInfo.Equals(default(ClubInfo)))
        {
            return clubName;
        }

        var key = LocalizedNameKeyPrefix + clubInfo.ClubId;
        var localized = LocalizationManager.GetLocalizedString(key);
        return localized == key ? clubInfo.ClubName : localized;
    }

    /// <summary>
    /// Returns default(ClubInfo) when no club has that name.
    /// </summary>
    public static ClubInfo GetClubInfoByName(string clubName)
    {
        return AllClubs().FirstOrDefault(c => string.Equals(c.ClubName, clubName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns default(ClubInfo) when no club has that id.
    /// </summary>
    public static ClubInfo GetClubInfoById(string clubId)
    {
        return AllClubs().FirstOrDefault(c => string.Equals(c.ClubId, clubId, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A catalogue club's unique id is its name. Other ids are looked up among the signed-in
    /// user's own clubs; default(ClubInfo) when none matches.
    /// </summary>
    public static ClubInfo GetClubInfoFromUniqueId(string uniqueId)
    {
        var clubInfo = AllClubs().FirstOrDefault(c => c.UniqueId == uniqueId);
        if (!clubInfo.Equals(default(ClubInfo)) || !LoginManager.IsUserLoggedIn)
        {
            return clubInfo;
        }

        return DatabaseManager.GetUserClubs(LoginManager.CurrentUserData.Id)
            .Select(c => c.ClubInfo)
            .FirstOrDefault(c => c.UniqueId == uniqueId);
    }

    /// <summary>
    /// Colour of a club type, taken from the club colours; undefined and unknown types are white.
    /// </summary>
    public static Color32 GetClubColorByType(string clubType)
    {
        switch (clubType)
        {
            case DriverType:
                return ClubColors[3];
            case WoodType:
                return ClubColors[2];
            case HybridType:
                return ClubColors[4];
            case IronType:
                return ClubColors[1];
            case WedgeType:
            case SandWedgeType:
                return ClubColors[5];
            case PutterType:
                return new Color32(153, 153, 153, 255);
            default:
                return ClubColors[0];
        }
    }

    public static Color GetClubColorByIndex(int index)
    {
        return ClubColors[GetAdaptedColorIndex(index)];
    }

    /// <summary>
    /// Wraps a club's colour index onto the six colours, e.g. 7 gives 1.
    /// </summary>
    public static int GetAdaptedColorIndex(int index)
    {
        return index % ClubColors.Length;
    }

    /// <summary>
    /// Name of the club picture under _Textures/clubs, one per club type, e.g. iron-highres; an
    /// undefined or unknown club shows the driver, as the club graphics do.
    /// </summary>
    public static string GetClubHighresSpriteName(string clubName)
    {
        string picture;
        switch (GetClubInfoByName(clubName).ClubType)
        {
            case WoodType:
                picture = "wood";
                break;
            case HybridType:
                picture = "hybrid";
                break;
            case IronType:
                picture = "iron";
                break;
            case WedgeType:
            case SandWedgeType:
                picture = "wedge";
                break;
            case PutterType:
                picture = "putter";
                break;
            default:
                picture = "driver";
                break;
        }

        return picture + HighresSpriteSuffix;
    }

    /// <summary>
    /// Null for an unknown club, an undefined club or a putter.
    /// </summary>
    public static Origin.OptimalShotRanges GetClubOptimalShotRanges(string clubId, float ballSpeedMph)
    {
        var clubType = GetClubInfoById(clubId).ClubType;
        if (clubType == SandWedgeType)
        {
            clubType = WedgeType;
        }

        if (clubType == null || !ShotRangesByType.TryGetValue(clubType, out var ranges))
        {
            return null;
        }

        return ranges.First(r => ballSpeedMph <= r.MaxBallSpeed);
    }

    /// <summary>
    /// Every catalogue club except the undefined one, in club order.
    /// </summary>
    public static IEnumerable<string> GetClubNamesForCustomBag()
    {
        return Catalogue.Select(c => c.ClubName);
    }

    public static IEnumerable<string> GetClubBrands()
    {
        return Brands;
    }

    private static IEnumerable<ClubInfo> AllClubs()
    {
        return Catalogue.Prepend(UndefinedClubInfo);
    }

    private static IReadOnlyCollection<ClubInfo> OfTypes(params string[] clubTypes)
    {
        return Catalogue.Where(c => clubTypes.Contains(c.ClubType)).ToList().AsReadOnly();
    }

    private static ClubInfo Create(ClubNamesOrder order, string name, string type, float loft)
    {
        return new ClubInfo
        {
            ClubName = name,
            ClubType = type,
            ClubId = order.ToString(),
            ClubLoft = loft,
            ClubOrder = order
        };
    }
}
