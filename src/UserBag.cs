/*
 * Database entry for a named bag of clubs, mapped to the "UserBag" table. The club list is kept in
 * the clubsJson column as a JSON string with its quotes escaped. ClubList converts between that
 * string and Clubs. ClubsInBag and GetCurrentMaxSlot treat each club's cellNum as a slot number
 * measured against MaxClubs.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using Newtonsoft.Json;
using UnityEngine;

[DataTable("UserBag")]
public class UserBag : DataEntry
{
    public const int MaxClubs = 14;

    [DataColumn("id", true, true)]
    public override int Id => base.Id;

    [DataColumn("bagId")]
    public int BagId { get; set; }

    [DataColumn("userId")]
    public User User { get; set; }

    [DataColumn("bagName")]
    public string BagName { get; set; }

    [DataColumn("lastModified")]
    public System.DateTime LastModified { get; set; }

    [DataColumn("clubsJson")]
    public string ClubList
    {
        get
        {
            if (Clubs == null)
            {
                Clubs = new List<UserClubInBag>();
            }
            // A null list is first replaced so that "[]" is written. Each double quote is then
            // prefixed with a backslash, so [{"cellNum":1}] is stored as [{\"cellNum\":1}]; the
            // setter undoes this before parsing.
            return JsonConvert.SerializeObject(this.Clubs).Replace("\"", "\\\"");
        }
        set
        {
            // An empty value, or JSON that parses to null, keeps the current Clubs and only
            // creates an empty list when there is none.
            if (string.IsNullOrEmpty(value))
            {
                if (Clubs == null)
                {
                    Clubs = new List<UserClubInBag>();
                }
            }
            else
            {
                List<UserClubInBag> userClubInBags = JsonConvert.DeserializeObject<List<UserClubInBag>>(value.Replace("\\\"", "\""));
                if (userClubInBags == null)
                {
                    if (Clubs == null)
                        Clubs = new List<UserClubInBag>();
                }
                else
                {
                    Clubs = userClubInBags;
                }
            }
        }
    }

    UserBag(int id) : base(id)
    {
        Clubs = new List<UserClubInBag>();
    }

    public List<UserClubInBag> Clubs { get; set; }

    public List<UserClubInBag> ClubsInBag
    {
        get
        {
            List<UserClubInBag> clubList = Clubs;
            if (clubList == null)
            {
                return default;
            }
            // Keeps clubs in slots 1 to 14, slot 14 included; a null Clubs list gives null rather
            // than an empty list.
            return clubList.Where(uc => uc.cellNum <= MaxClubs).ToList();
        }
    }

    public int GetCurrentMaxSlot()
    {
        if (Clubs.Count == 0)
        {
            return MaxClubs;
        }
        // The highest slot in use, but never below 14. A top cellNum of 16 gives 16, a top of 5
        // gives 14, and an empty bag gives 14.
        return Mathf.Clamp(Clubs.Select(c => c.cellNum).Max(), MaxClubs, int.MaxValue);
    }
}
