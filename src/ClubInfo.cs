/// <summary>
/// Holds one club's descriptive fields as a serializable value, with helpers that build
/// upper-cased, length-capped display strings. Ordering compares only ClubOrder, while Equals
/// compares every other field but ignores ClubOrder, so CompareTo returning 0 does not imply
/// Equals.
/// </summary>
[System.Serializable]
public struct ClubInfo : System.IEquatable<ClubInfo>, System.IComparable<ClubInfo>
{
    public string ClubName;
    public string ClubType;
    public string ClubId;
    public string ClubModel;
    public string ClubBrand;
    public float ClubLoft;
    public float ClubMass;
    public ClubNamesOrder ClubOrder;
    public int UserClubId;
    
    /// <summary>
    /// ユニークなクラブ情報
    /// </summary>
    public string UniqueId => $"{ClubName} {ClubBrand} {ClubModel}".TrimEnd(' ');

    public ClubInfo(ClubInfo other)
    {
        ClubName = other.ClubName;
        ClubType = other.ClubType;
        ClubId = other.ClubId;
        ClubModel = other.ClubModel;
        ClubBrand = other.ClubBrand;
        ClubLoft = other.ClubLoft;
        ClubMass = other.ClubMass;
        ClubOrder = other.ClubOrder;
        UserClubId = other.UserClubId;
    }
    
    // CompareTo
    public int CompareTo(ClubInfo other)
    {
        return ClubOrder.CompareTo(other.ClubOrder);
    }
    
    // Equals 
    public bool Equals(ClubInfo other)
    {
        // Loft and mass match when they differ by less than 1e-10 rather than by exact equality.
        return ClubName     == other.ClubName   &&
               ClubType     == other.ClubType   &&
               ClubId       == other.ClubId     &&
               ClubModel    == other.ClubModel  &&
               ClubBrand    == other.ClubBrand  &&
               System.Math.Abs(ClubLoft - other.ClubLoft) < 1e-10 &&
               System.Math.Abs(ClubMass - other.ClubMass) < 1e-10 &&
               UserClubId   == other.UserClubId;
    }
    
    // 文字数制限付きのブランド + モデル表記を取得
    public string GetLimitedBrandModelString(int maxLength)
    {
        // A null brand or model concatenates as empty, so both null gives " ".
        var brandModel = ClubBrand?.ToUpper() + " " + ClubModel?.ToUpper();
        if (!string.IsNullOrEmpty(brandModel) && brandModel.Length > maxLength)
        {
            // Keeps maxLength characters including the ellipsis, e.g. "ACME DRIVER X1" with
            // maxLength 10 becomes "ACME DR..."; a maxLength below 3 makes Substring throw.
            brandModel = brandModel.Substring(0, maxLength - 3) + "...";
        }
        return brandModel;
    }
    
    // 文字数制限付きの表記を取得
    public string GetLimitedFullNameString(int maxLength)
    {
        // The upper-cased name is localized before brand and model are appended.
        var clubName = Club.GetLocalizedClubName(ClubName?.ToUpper()) +" " + ClubBrand?.ToUpper() + " " + ClubModel?.ToUpper();
        if (!string.IsNullOrEmpty(clubName) && clubName.Length > maxLength)
        {
            clubName = clubName.Substring(0, maxLength - 3) + "...";
        }
        return clubName;
    }
}
