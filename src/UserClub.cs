/*
 * Database entry for one of the user's clubs, mapped to the "UserClub" table. Brand and Model read
 * as an empty string instead of null. ClubInfo builds a ClubInfo value when first read and keeps
 * it, combining the club's own fields with a catalog lookup by name, and rebuilds it when those
 * fields change. The EqualsTo overloads compare the club with API models or plain values, ignoring
 * case.
 */
using System;
using Data;

/// <summary>
/// Presents api model into user db -> UserClub
/// </summary>
[DataTable("UserClub")]
public class UserClub : DataEntry
{
    private string _brand;
    private string _model;

    [DataColumn("id", true, true)]
    public override int Id => base.Id;

    [DataColumn("userId")]
    public User User { get; set; }

    [DataColumn("serverId", false, false, 0)]
    public int ServerId { get; set; }

    [DataColumn("clubName")]
    public string ClubName { get; set; }

    [DataColumn("clubType")]
    public string ClubType { get; set; }

    [DataColumn("clubTypeId")]
    public string ClubTypeId { get; set; }

    [DataColumn("clubBrand")]
    public string Brand { get { return _brand ?? string.Empty; } set { _brand = value; } }

    [DataColumn("clubModel")]
    public string Model
    {
        get { return _model ?? string.Empty; }
        set { _model = value; }
    }

    [DataColumn("loft")]
    public float Loft { get; set; }

    [DataColumn("lastModified")]
    public DateTime LastModified { get; set; }

    private UserClub(int id) : base(id) { }

    private ClubInfo _clubInfo;
    public ClubInfo ClubInfo
    {
        get
        {
            // The cached value is dropped when the name, the type id against ClubId, the brand or
            // the model no longer match, and it is then rebuilt below.
            if (!_clubInfo.Equals(default(ClubInfo)))
            {
                if (ClubName != _clubInfo.ClubName || ClubTypeId != _clubInfo.ClubId || Brand != _clubInfo.ClubBrand || Model != _clubInfo.ClubModel)
                {
                    _clubInfo = default;
                }
            }

            if (_clubInfo.Equals(default(ClubInfo)))
            {
                // The catalog is searched by club name; when a match is found, its id, loft, mass
                // and order are copied in.
                var clubInfoByName = Club.GetClubInfoByName(ClubName);
                _clubInfo.ClubName = ClubName;
                _clubInfo.ClubType = ClubType;
                _clubInfo.ClubBrand = Brand;
                _clubInfo.ClubModel = Model;
                _clubInfo.UserClubId = Id;
                if (!clubInfoByName.Equals(default(ClubInfo)))
                {
                    _clubInfo.ClubId = clubInfoByName.ClubId;
                    _clubInfo.ClubLoft = clubInfoByName.ClubLoft;
                    _clubInfo.ClubMass = clubInfoByName.ClubMass;
                    _clubInfo.ClubOrder = clubInfoByName.ClubOrder;
                }

                // A club with no loft and no server id takes the catalog loft into its own Loft,
                // so this getter can change Loft. In every other case its own Loft replaces the
                // catalog value. For example, a local club with Loft 0 and ServerId 0 and a
                // catalog loft of 10.5 ends with Loft 10.5.
                if (Loft == 0 && ServerId == 0)
                    Loft = _clubInfo.ClubLoft;     
                else
                    _clubInfo.ClubLoft = Loft;
            }

            return _clubInfo;
        }
    }

    /// <summary>
    /// Matches the catalog ClubId against the API type; alt_model goes through CheckNULL before the
    /// upper-case comparison.
    /// </summary>
    public bool EqualsTo(OldApiClubModel apiClub)
    {
        return ClubInfo.ClubId == apiClub.type &&
            Brand?.ToUpper() == apiClub.alt_brand?.ToUpper() &&
            Model?.ToUpper() == apiClub.alt_model?.CheckNULL()?.ToUpper();
    }

    public bool EqualsTo(UserClubApiModel apiClub)
    {
        return ClubInfo.ClubId == apiClub.club_type_id &&
            Brand?.ToUpper() == apiClub.brand?.ToUpper() &&
            Model?.ToUpper() == apiClub.model?.ToUpper();
    }

    /// <summary>
    /// Compares by club name instead of catalog id.
    /// </summary>
    public bool EqualsTo(string clubName, string brand, string model)
    {
        return ClubName?.ToUpper() == clubName?.ToUpper() &&
            Brand?.ToUpper() == brand?.ToUpper() &&
            Model?.ToUpper() == model?.ToUpper();
    }

}
