using System;
using System.Linq;
using Converters;
using Data;
using Security;

/// <summary>
/// Keeps the logged-in user's session and the game being played: its main activity and, while a
/// part of the game runs, one sub-activity. New shots go to the sub-activity when one is open,
/// else to the main activity. Guests get no activities, so nothing of theirs is stored.
/// </summary>
public class SessionAndActivityManager
{
    private static SessionAndActivityManager _instance;

    private Activity _mainActivity;
    private Activity _subActivity;

    private SessionAndActivityManager() { }

    public static SessionAndActivityManager Instance => _instance ?? (_instance = new SessionAndActivityManager());

    /// <summary>
    /// Raised after DeleteShot marked a stored shot deleted.
    /// </summary>
    public event Action OnShotWasDeleted;

    /// <summary>
    /// Null until the first activity; a new session starts when the user changes.
    /// </summary>
    public Session CurrentSessionData { get; private set; }

    private Activity CurrentActivity => _subActivity ?? _mainActivity;

    /// <summary>
    /// Finishes a game still open and starts the main activity of a new one, typed by the game mode.
    /// Null for guests.
    /// </summary>
    public Activity CreateActivity(GameTypeModel gameTypeModel)
    {
        if (!LoginManager.IsUserLoggedIn)
        {
            return null;
        }

        FinishMainActivity();
        var user = LoginManager.CurrentUserData;
        if (CurrentSessionData == null || CurrentSessionData.User != user)
        {
            CurrentSessionData = DataEntry.GetInstance<Session>(DatabaseManager.GetAvailableId<Session>());
            CurrentSessionData.User = user;
            CurrentSessionData.Esn = SecurityWrapperService.Instance?.ESN;
            CurrentSessionData.StartTime = DateTime.Now;
            CurrentSessionData.IsDirty = true;
            DatabaseManager.InsertOrUpdate(CurrentSessionData);
        }

        _mainActivity = NewActivity(gameTypeModel, null);
        return _mainActivity;
    }

    /// <summary>
    /// Closes an open sub-activity and starts a new one in the current game. Null when no game is
    /// running.
    /// </summary>
    public Activity CreateSubActivity(GameTypeModel gameTypeModel)
    {
        if (_mainActivity == null)
        {
            return null;
        }

        CloseSubActivity();
        _subActivity = NewActivity(gameTypeModel, _mainActivity);
        return _subActivity;
    }

    /// <summary>
    /// Stores the sub-activity as its part of the game ended; new shots go to the main activity.
    /// </summary>
    public void CloseSubActivity()
    {
        if (_subActivity == null)
        {
            return;
        }

        Close(_subActivity);
        _subActivity = null;
    }

    public void FinishMainActivity()
    {
        CloseSubActivity();
        if (_mainActivity == null)
        {
            return;
        }

        Close(_mainActivity);
        _mainActivity = null;
        CurrentSessionData.EndTime = DateTime.Now;
        CurrentSessionData.IsDirty = true;
        DatabaseManager.InsertOrUpdate(CurrentSessionData);
    }

    /// <summary>
    /// Ends a game left unfinished: its activities and their shots are marked deleted.
    /// </summary>
    public void CloseAndDeleteCurrentActivities()
    {
        if (_mainActivity != null)
        {
            foreach (var activity in _mainActivity.GetSubactivitiesRecursively(true))
            {
                foreach (var shot in activity.Shots)
                {
                    shot.IsDeleted = true;
                    shot.IsDirty = true;
                    DatabaseManager.Update(shot);
                }
                activity.IsDeleted = true;
                Close(activity);
            }
        }

        _subActivity = null;
        _mainActivity = null;
    }

    /// <summary>
    /// The latest stored shot of the current activity that is not deleted, or null.
    /// </summary>
    public Shot GetLastShotFromCurrentActivity()
    {
        return CurrentActivity?.Shots.LastOrDefault(s => !s.IsDeleted);
    }

    /// <summary>
    /// Stores a new flight as a shot of the current activity and gives the flight that shot's id as
    /// its esnShotId. Stores nothing when no activity runs (guests).
    /// </summary>
    public void AddShot(TFlightData flight)
    {
        var activity = CurrentActivity;
        if (activity == null)
        {
            return;
        }

        flight.esnShotId = DatabaseManager.GetAvailableId<Shot>();
        var shot = new ShotFlightDataConverter().Convert(flight);
        shot.Activity = activity;
        shot.IsDirty = true;
        DatabaseManager.InsertOrUpdate(shot);
    }

    /// <summary>
    /// Marks the stored shot of a deleted flight deleted, if it belongs to the current game.
    /// </summary>
    public void DeleteShot(TFlightData flight)
    {
        var shot = _mainActivity?.GetSubactivitiesRecursively(true).SelectMany(a => a.Shots)
            .FirstOrDefault(s => s.Id == flight.esnShotId && !s.IsDeleted);
        if (shot == null)
        {
            return;
        }

        shot.IsDeleted = true;
        shot.IsDirty = true;
        DatabaseManager.Update(shot);
        OnShotWasDeleted?.Invoke();
    }

    private Activity NewActivity(GameTypeModel gameTypeModel, Activity parent)
    {
        var activity = DataEntry.GetInstance<Activity>(DatabaseManager.GetAvailableId<Activity>());
        activity.Session = CurrentSessionData;
        activity.ParentActivity = parent;
        activity.TypeId = (int)TypesDB.GetGameType(gameTypeModel.CurrentGameType);
        activity.SubTypeId = (int)TypesDB.GetActivitySubType(gameTypeModel.CurrentGameType);
        activity.StartTime = DateTime.Now;
        activity.IsDirty = true;
        DatabaseManager.InsertOrUpdate(activity);
        return activity;
    }

    /// <summary>
    /// Stores the activity with its end time, keeping an end time it already has.
    /// </summary>
    private static void Close(Activity activity)
    {
        activity.EndTime = activity.EndTime ?? DateTime.Now;
        activity.IsDirty = true;
        DatabaseManager.InsertOrUpdate(activity);
    }
}
