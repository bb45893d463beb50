/*
 * Fetches and saves the user's bag of clubs through the web service and turns the JSON replies
 * into OldApiBagModel objects. GetBag asks for the bag list, and ParseGetBagResponse picks the
 * entry flagged as the default. UpdateBag serializes a UserBag and parses the bag echoed back
 * under the reply's "data" field. Both paths end in ParseBagResponse, and results or errors reach
 * the caller only through the callbacks run inside the web service response handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Data;
using Newtonsoft.Json;
using Utilities;

public static class EquipmentApi
{
    public static void GetBag(string token, Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        var postData = new Dictionary<string, string>
        {
            {"session", token},
            {"dev", "YOUR-DEV-KEY"},
            {"device", "dalvirel"},
            {"showclubs", "true"},
            {"forceJSONObjects", "false"},
            {"v", SoftwareVersion.ShortVersion}
        };

        WebService.CallWebService(ServerRequest.ListBags, postData, (response) =>
        {
            // On failure only response.Message goes to onError, and onFinish is not called.
            if (!response.Success)
            {
                onError?.Invoke(response.Message);
                return;
            }

            var result = ParseGetBagResponse(response.Data);

            onFinish?.Invoke(result);
        });
    }

    private static OldApiBagModel ParseGetBagResponse(JSONObject getBagJson)
    {
        // Returns the first array entry whose is_dalvirel_default is 1. If no entry is flagged it
        // returns null, and GetBag passes that null to onFinish.
        for (var i = 0; i < getBagJson.list.Count; i++)
        {
            if (getBagJson[i].GetField("is_dalvirel_default").intgr == 1)
            {
                return ParseBagResponse(getBagJson[i]);
            }
        }

        return null;
    }

    public static void UpdateBag(string token, UserBag bag, Action<OldApiBagModel> onFinish, Action<string> onError)
    {
        // Each club's LastModified is converted from local time to UTC before TimeUtilities turns
        // it into the epoch value, so the server receives a UTC-based stamp.
        var clubs = bag.Clubs.Select(c => new OldApiClubModel
        {
            id = c.Club.ServerId,
            type = c.Club.ClubInfo.ClubId,
            slot = c.cellNum,
            alt_brand = c.Club.Brand,
            alt_model = c.Club.Model,
            last_modified = TimeUtilities.GetEposhTimeFor(TimeZoneInfo.ConvertTimeToUtc(c.Club.LastModified,TimeZoneInfo.Local)),
            loft = c.Club.ClubInfo.ClubLoft
        }).ToList();

        // The outgoing bag is marked default and active whatever the UserBag's state.
        var bagModel = new OldApiBagModel
        {
            id = bag.BagId,
            name = bag.BagName,
            is_default = 1,
            active = 1,
            clubs = clubs
        };

        var jsonData = JsonConvert.SerializeObject(bagModel);

        var postData = new Dictionary<string, string>
        {
            {"session", token},
            {"dev", "YOUR-DEV-KEY"},
            {"device", "dalvirel"},
            {"data", jsonData},
            {"v", SoftwareVersion.ShortVersion}
        };

        WebService.CallWebService(ServerRequest.UpdateBag, postData, (response) =>
        {
            if (!response.Success)
            {
                onError?.Invoke(response.Message);
                return;
            }

            // The updated bag sits under the reply's "data" field, unlike the list reply read by
            // ParseGetBagResponse.
            var result = ParseBagResponse(response.Data.GetField("data"));

            onFinish?.Invoke(result);
        });
    }

    private static OldApiBagModel ParseBagResponse(JSONObject bagJson)
    {
        var id    = bagJson.GetField("id").intgr;
        var name  = bagJson.GetField("name").str;
        var clubs = bagJson.GetField("clubs");

        var clubModels = new List<OldApiClubModel>();
        for (var i = 0; i < clubs.Count; i++)
        {
            var clubId     = clubs[i].GetField("id").intgr;
            // Any backslash characters are removed from the club type.
            var clubType   = clubs[i].GetField("type").str.Replace("\\", "");
            // Missing brand or model strings become empty strings, so the ToUpper calls in
            // OldApiClubModel.EqualsTo have a value to work on.
            var altBrand   = clubs[i].GetField("alt_brand").str ?? string.Empty;
            var altModel   = clubs[i].GetField("alt_model").str ?? string.Empty;
            // slot and last_modified stay nullable, matching the int? properties of
            // OldApiClubModel.
            var slot       = clubs[i].GetField("slot")?.intgr;
            var modifyDate = clubs[i].GetField("last_modified")?.intgr;
            float loft = 0;
            // A loft sent as a whole number is read from intgr and one with a fraction from n. For
            // example, 10 becomes 10f and 10.5 stays 10.5.
            if (clubs[i].GetField("loft").IsInteger)
            {
                loft = clubs[i].GetField("loft").intgr;
            }
            else
            {
                loft = clubs[i].GetField("loft").n;
            }
            clubModels.Add
            (
             new OldApiClubModel
             {
                 id = clubId,
                 type = clubType,
                 alt_brand = altBrand,
                 alt_model = altModel,
                 slot = slot,
                 last_modified = modifyDate,
                 loft = loft
             }
            );
        }

        // As in UpdateBag, active and is_default are set to 1 rather than read from the JSON.
        var bag = new OldApiBagModel
        {
            name = name,
            id = id,
            active = 1,
            is_default = 1,
            clubs = clubModels
        };

        return bag;
    }
}
