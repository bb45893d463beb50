using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using Utilities;

internal static class EquipmentSyncManager
{
    private static bool _isSyncInProgress;
    private static bool _bagWasPulled;

    private static string _userToken;
    private static User _user;

    public static void StartSyncEquipment()
    {
        // Runs on a worker thread. An exception goes to the log and lets the sync go.
        ThreadingUtilities.Run(SyncEquipment, null, ex => { _isSyncInProgress = false; AppLog.LogException(ex); });
    }

    /// <summary>
    /// Makes the next sync contact the server even with no local changes. A sync still running is
    /// let go, as the log-out that resets this drops its answer.
    /// </summary>
    public static void Reset()
    {
        _bagWasPulled = false;
        _isSyncInProgress = false;
    }

    private static void SyncEquipment()
    {
        if (_isSyncInProgress || string.IsNullOrEmpty(LoginManager.TokenSelviZo360) ||
            LoginManager.CurrentUserData == null || !LoginManager.IsInternetAvailable)
            return;

        _user = LoginManager.CurrentUserData;
        _userToken = LoginManager.TokenSelviZo360;

        var dirtyData = DatabaseManager.GetDirtyEquipment(_user.Id);

        // With no local changes and a bag already pulled this session, there is nothing to send or
        // fetch.
        if (dirtyData.Length == 0 && _bagWasPulled)
        {
            return;
        }

        // Held until the sync ends, so a sync started meanwhile returns at once.
        _isSyncInProgress = true;
        SyncUserBag(() =>
        {
            AppLog.Log(String.Format("Sync Bag was success. Dirty data length = {0}", dirtyData.Length));
            // Recorded only on success, so a failed sync is forced again next time.
            UpdateLastBagSyncUpdateVersion();
            _bagWasPulled = true;
            _isSyncInProgress = false;
        }, error =>
        {
            AppLog.LogError($"Sync bag was failed with error: {error}");
            _isSyncInProgress = false;
        }, dirtyData);
    }

    private static void SyncUserBag(Action onFinish, Action<string> onError, IList<DataEntry> dirtyData = null)
    {
        EquipmentApi.GetBag(_userToken, bag =>
        {
            List<DateTime> clubsModificationTimes = bag.clubs.Select(c => c.LastModified()).ToList();
            // An empty online bag counts as epoch time, so any local data is newer than it.
            var online = clubsModificationTimes.Count > 0
                ? clubsModificationTimes.Max()
                : TimeUtilities.GetDateTimeFromEposh(0);

            var localBags = DatabaseManager.GetUserBags(_user.Id);
            var localBag = localBags.Count > 0
                ? localBags[0]
                : DataEntry.GetInstance<UserBag>(DatabaseManager.GetAvailableId<UserBag>());

            localBag.BagId = bag.id;
            localBag.User = LoginManager.CurrentUserData;

            List<UserClub> localUserClubs = DatabaseManager.GetUserClubs(_user.Id);
            var local = localUserClubs.Select(c => c.LastModified).ToList();
            // The bag's own time counts too, so a change to the bag alone can still trigger a
            // push.
            local.Add(localBag.LastModified);
            DateTime localLastModified = local.Count > 0 ? local.Max() : TimeUtilities.GetDateTimeFromEposh(0);

            // Local wins on a newer timestamp, on any pending dirty entries, or once after the app
            // version changes. The server copy is taken only when strictly newer, and equal times
            // change nothing.
            if (localLastModified > online || (dirtyData != null && dirtyData.Count > 0) || IsForceSync())
            {
                AppLog.Log("SelviZo360 SynchronizationManager: BAG SYNC: Pushing local bag. Local modified time: " +
                           localLastModified.ToString("G") + ", online modified time: " + online.ToString("G"));
                PushLocalBag(bag, localBag, localUserClubs, onFinish, onError);
            }
            else if (online > localLastModified)
            {
                AppLog.Log("SelviZo360 SynchronizationManager: BAG SYNC: Updating local bag. Local modified time: " +
                           localLastModified.ToString("G") + ", online modified time: " + online.ToString("G"));
                UpdateLocalBag(bag, localBag, online);
                onFinish?.Invoke();
            }
            else
            {
                onFinish?.Invoke();
            }
        }, error =>
        {
            AppLog.LogError("SelviZo360 SynchronizationManager: Error during equipment sync process: " + error);
            onError?.Invoke(error);
        });
    }

    private static void PushLocalBag(OldApiBagModel onlineBag, UserBag localBag, List<UserClub> localUserClubs,
        Action onFinish, Action<string> onError)
    {
        MergeBags(onlineBag, localBag, false);

        // Entries are cleared of dirty before the request, so an edit made while the push runs
        // sets dirty again and goes out on the next sync.
        MarkPushStarted(localBag);
        localUserClubs.ForEach(c => MarkPushStarted(c));

        EquipmentApi.UpdateBag(_userToken, localBag, bagModel =>
        {
            var lastModifications = new List<DateTime>();
            foreach (OldApiClubModel club in bagModel.clubs)
            {
                // Server ids are copied back so later merges match clubs by id. Online clubs with
                // no local counterpart are skipped.
                var localUserClub = DatabaseManager.GetUserClubByServerId(_user.Id, club.id);
                if (localUserClub == null)
                {
                    var clubInBag =
                        localBag.Clubs.FirstOrDefault(c => club.EqualsTo(c.Club));
                    if (clubInBag == null)
                    {
                        continue;
                    }

                    localUserClub = clubInBag.Club;
                }

                var lastModified = club.LastModified();
                localUserClub.LastModified = lastModified;
                localUserClub.ServerId = club.id;
                lastModifications.Add(lastModified);
            }

            // Falls back to the current time when the server returns no clubs.
            localBag.LastModified = lastModifications.Count > 0 ? lastModifications.Max() : DateTime.Now;
            MarkPushed(localBag);
            localUserClubs.ForEach(c => MarkPushed(c));

            if (onFinish != null)
            {
                onFinish();
            }
        }, onError);
    }

    private static void UpdateLocalBag(OldApiBagModel onlineBag, UserBag localBag, DateTime lastModified)
    {
        localBag.BagName = onlineBag.name;

        MergeBags(onlineBag, localBag, true);

        localBag.User = _user;
        localBag.LastModified = lastModified;
        // The whole bag is written as clean and on the server, so the pulled state is not pushed
        // back.
        localBag.Clubs.ForEach(c => MarkPulled(c.Club, true));

        MarkPulled(localBag, true);
    }

    private static UserClub GetUserClubForMerge(OldApiClubModel onlineClub)
    {
        // Returns null for an unknown club type, and callers then skip that online club.
        var clubInfo = Club.GetClubInfoById(onlineClub.type);
        if (clubInfo.ClubName == null || clubInfo.ClubType == null)
        {
            return null;
        }

        var newUserClub = DataEntry.GetInstance<UserClub>(DatabaseManager.GetAvailableId<UserClub>());

        newUserClub.ClubName = clubInfo.ClubName;
        newUserClub.ClubType = clubInfo.ClubType;
        newUserClub.ClubTypeId = clubInfo.ClubId;
        newUserClub.Brand = onlineClub.alt_brand;
        newUserClub.Model = onlineClub.alt_model.CheckNULL();
        newUserClub.LastModified = onlineClub.LastModified();
        newUserClub.ServerId = onlineClub.id;
        newUserClub.User = _user;
        newUserClub.IsDeleted = false;
        newUserClub.IsDirty = false;
        newUserClub.User = _user;
        newUserClub.Loft = onlineClub.loft;

        DatabaseManager.InsertOrUpdate(newUserClub);
        return newUserClub;
    }

    /// <summary>
    /// Brings the online clubs into localBag in a fixed order: drop clubs the server no longer has,
    /// add or refresh the online clubs, then settle clashing slots, then pack slots above 14. When
    /// pushing, removal runs only if the online bag is empty; otherwise a local club missing online
    /// is kept so it gets sent up.
    /// </summary>
    private static void MergeBags(OldApiBagModel onlineBag, UserBag localBag, bool pulling)
    {
        if (pulling || onlineBag.clubs.Count == 0)
        {
            RemoveDeletedClubsFromBag(onlineBag, localBag);
        }

        var localBagMaxSlotNumber = MergeClubs(onlineBag, localBag, pulling);

        MergeSlotNumbers(localBag, localBagMaxSlotNumber);

        NormalizeSlotNumbers(localBag);
    }

    private static void RemoveDeletedClubsFromBag(OldApiBagModel onlineBag, UserBag localBag)
    {
        var clubsToPush = new List<UserClubInBag>();
        foreach (var localClub in localBag.Clubs)
        {
            // A club with server id 0 was never uploaded, so it is kept whatever the server says.
            // A club the server has dropped is marked deleted and not dirty, so the deletion is
            // not pushed.
            if (localClub.Club.ServerId != 0 && onlineBag.clubs.FirstOrDefault(c => c.id == localClub.Club.ServerId) == null)
            {
                localClub.Club.IsDeleted = true;
                localClub.Club.IsDirty = false;
                DatabaseManager.InsertOrUpdate(localClub.Club);
            }
            else
            {
                clubsToPush.Add(localClub);
            }
        }

        localBag.Clubs = clubsToPush;
    }

    /// <summary>
    /// Slots 0 to 14 are left as they are. Every club above 14 is renumbered to run on from 15 in
    /// slot order, so slots 15, 22 and 40 become 15, 16 and 17. The list comes back sorted by slot.
    /// </summary>
    private static void NormalizeSlotNumbers(UserBag localBag)
    {
        localBag.Clubs = localBag.Clubs.OrderBy(c => c.cellNum).ToList();
        var reservedSlot = 15;
        var clubsInBag = localBag.Clubs.Where(c => c.cellNum > 14).ToList();
        foreach(var club in clubsInBag)
        {
            club.cellNum = reservedSlot++;
        }
    }

    /// <summary>
    /// Walks clubs newest first and repeats until no other club shares the current club's slot. For
    /// each clash, the club modified later keeps the slot and the other moves to one past the
    /// running maximum. Example: max slot 9, two clubs in slot 3, so the older one moves to 10.
    /// </summary>
    private static void MergeSlotNumbers(UserBag localBag, int localBagMaxSlotNumber)
    {
        localBag.Clubs = localBag.Clubs.OrderByDescending(c => c.Club.LastModified).ToList();

        foreach (var currentClub in localBag.Clubs)
        {
            UserClubInBag next;
            do
            {
                next = localBag.Clubs.FirstOrDefault(anotherClub =>
                    currentClub != anotherClub && anotherClub.cellNum == currentClub.cellNum);
                if (next != null && currentClub.cellNum == next.cellNum)
                {
                    // Times equal to the second count as a tie, and a tie keeps currentClub in
                    // place, which favours the club met first in newest-first order.
                    if (!next.Club.LastModified.IsEqualUpToSeconds(currentClub.Club.LastModified) &&
                        next.Club.LastModified > currentClub.Club.LastModified)
                    {
                        currentClub.cellNum = ++localBagMaxSlotNumber;
                    }
                    else
                    {
                        next.cellNum = ++localBagMaxSlotNumber;
                    }
                }
            } while (next != null);
        }
    }

    private static int MergeClubs(OldApiBagModel onlineBag, UserBag localBag, bool pulling)
    {
        var localBagMaxSlotNumber = localBag.GetCurrentMaxSlot();
        foreach (var onlineClub in onlineBag.clubs)
        {
            var currentClub = localBag.Clubs.FirstOrDefault(c => c.Club.ServerId == onlineClub.id);
            if (currentClub != null) // LOCAL CLUB IS IN THE BAG
            {
                // Online data replaces a bag club only when it is newer by at least a second. A
                // null online slot keeps the local slot.
                if (!onlineClub.LastModified().IsEqualUpToSeconds(currentClub.Club.LastModified) &&
                    onlineClub.LastModified() > currentClub.Club.LastModified)
                {
                    currentClub.Club.LastModified = onlineClub.LastModified();
                    currentClub.Club.Brand = onlineClub.alt_brand;
                    currentClub.Club.Model = onlineClub.alt_model?.CheckNULL();
                    currentClub.Club.ClubTypeId = onlineClub.type;
                    currentClub.cellNum = onlineClub.slot ?? currentClub.cellNum;
                    currentClub.Club.Loft = onlineClub.loft;
                }

                continue; // DONE with this club
            }

            // CLUB IS NOT IN THE BAG

            var fullLocalClub = DatabaseManager.GetUserClubByServerId(_user.Id, onlineClub.id);

            if (fullLocalClub != null) // local club is not in the bag, but exists
            {
                // A local copy not marked deleted is re-added as a new entry. A deleted copy comes
                // back only if the server changed it later than the deletion; otherwise the
                // deletion stands and is only flagged as synced.
                if (!fullLocalClub.IsDeleted ||
                    (!onlineClub.LastModified().IsEqualUpToSeconds(fullLocalClub.LastModified) &&
                     onlineClub.LastModified() > fullLocalClub.LastModified))
                {
                    var userClubForMerge = GetUserClubForMerge(onlineClub);
                    if (userClubForMerge != null)
                    {
                        localBag.Clubs.Add(new UserClubInBag
                        {
                            Club = userClubForMerge,
                            cellNum = onlineClub.slot ?? ++localBagMaxSlotNumber
                        });
                    }
                }
                else if (pulling)
                {
                    MarkPulled(fullLocalClub, true);
                }
                else
                {
                    MarkPushed(fullLocalClub);
                }
            }
            else // no local copies
            {
                // CHECKING CLUB EQUIPMENT in App bag and server bag; if true, update ServerId in App club
                var clubInBag = localBag.Clubs.FirstOrDefault(c => onlineClub.EqualsTo(c.Club));
                if (clubInBag != null)
                {
                    clubInBag.Club.ServerId = onlineClub.id;
                    continue;
                }

                var clubForMerge = GetUserClubForMerge(onlineClub);
                if (clubForMerge == null)
                {
                    continue;
                }

                localBag.Clubs.Add(new UserClubInBag
                {
                    Club = clubForMerge,
                    cellNum = onlineClub.slot ?? ++localBagMaxSlotNumber
                });
            }
        }

        // The caller uses this maximum as the base for moving clashing clubs.
        return localBagMaxSlotNumber;
    }

    private static void MarkPushStarted<T>(T entry) where T : DataEntry
    {
        // Update failures are only logged, so in-memory flags can differ from what is stored.
        entry.IsDirty = false;
        entry.IsSynchronized = false;
        try
        {
            DatabaseManager.Update(entry);
        }
        catch (Exception e)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPushStarted method");
            AppLog.LogException(e);
        }
    }

    private static void MarkPushed<T>(T entry) where T : DataEntry
    {
        entry.IsSynchronized = true;
        entry.IsOnServer = true;
        try
        {
            DatabaseManager.Update(entry);
        }
        catch (Exception e)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPushed method");
            AppLog.LogException(e);
        }
    }

    /// <summary>
    /// With updateDatabase set, the entry is inserted if it is not stored yet.
    /// </summary>
    private static void MarkPulled<T>(T entry, bool updateDatabase) where T : DataEntry
    {
        entry.IsDirty = false;
        entry.IsSynchronized = true;
        entry.IsOnServer = true;
        entry.IsReadyToBeSynchronized = true;
        try
        {
            if (updateDatabase)
            {
                DatabaseManager.InsertOrUpdate(entry);
            }
        }
        catch (Exception e)
        {
            AppLog.LogError("EquipmentSyncManager: Exception during MarkPulled method");
            AppLog.LogException(e);
        }
    }

    private static bool IsForceSync()
    {
        // With no stored version, the empty default differs from any version, so the first sync on
        // a device always pushes.
        return PlayerPrefs.GetString(_user.DalviRelId + "LastBagSyncUpdateVersion", string.Empty) !=
               SoftwareVersion.ShortVersion;
    }

    private static void UpdateLastBagSyncUpdateVersion()
    {
        PlayerPrefs.SetString(_user.DalviRelId + "LastBagSyncUpdateVersion", SoftwareVersion.ShortVersion);
    }
}
