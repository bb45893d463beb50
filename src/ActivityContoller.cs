/*
 * Tracks the current activity in a shared ActivityModel. StartActivity creates the activity
 * through the session manager and, for three challenge game types, stores the challenge's yards to
 * pin. FinishActivity ends the activity and clears the model.
 * SetActivitiesAndShotsReadyToBeSynchronized flags the activity tree, its shots and the session
 * data for sync, and saves each one. Challenge options arrive through a separate call, which must
 * come before StartActivity for those challenge types.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Utilities;

public class ActivityContoller {
    private ActivityModel _activityModel;
    private GameTypeModel _gameTypeModel;
    private ChallengeOptions _challengeOptions;

    public ActivityContoller(ActivityModel activityModel, GameTypeModel gameTypeModel) {
        _activityModel = activityModel;
        _gameTypeModel = gameTypeModel;
    }

    public void AddReferenceToChallengeOptions(ChallengeOptions challengeOptions) {
        _challengeOptions = challengeOptions;
    }

    /// <summary>
    /// Returns without change when there is no activity or no logged-in user. Otherwise it flags
    /// and saves only the items not yet flagged, but it saves the session data every time.
    /// </summary>
    public void SetActivitiesAndShotsReadyToBeSynchronized() {
        if(_activityModel.Activity == null || !LoginManager.IsUserLoggedIn) {
            return;
        }

        _activityModel.Activity.GetSubactivitiesRecursively(true).Where(a => !(a.IsReadyToBeSynchronized)).ForEach(a => {
            a.IsReadyToBeSynchronized = true;
            DatabaseManager.InsertOrUpdate(a);
        });

        _activityModel.Activity.GetSubactivitiesRecursively(true).SelectMany(a => a.Shots)
            .Where(sh => !(sh.IsReadyToBeSynchronized)).ForEach(sh => {
                sh.IsReadyToBeSynchronized = true;
                DatabaseManager.InsertOrUpdate(sh);
            });

        SessionAndActivityManager.Instance.CurrentSessionData.IsReadyToBeSynchronized = true;
        DatabaseManager.InsertOrUpdate(SessionAndActivityManager.Instance.CurrentSessionData);
    }

    public void FinishActivity() {
        if(_activityModel.Activity != null) {
            AppLog.Log(String.Format("Finish Activity type: {0}, subType: {1}", _activityModel.Activity.TypeId, _activityModel.Activity.SubTypeId));
            SessionAndActivityManager.Instance.FinishMainActivity();
            // Clearing the model makes a repeated call do nothing.
            _activityModel.Activity = null;
        }
    }

    public void StartActivity() {
        _activityModel.Activity = SessionAndActivityManager.Instance.CreateActivity(_gameTypeModel);

        // A null result while logged out is expected and stays silent.
        if(_activityModel.Activity == null) {
            if(LoginManager.IsUserLoggedIn) {
                AppLog.LogError("Activity creation exception. Activity wasn't created");
            }
            return;
        }
        AppLog.Log(String.Format("Start Activity type: {0}, subType: {1}", _activityModel.Activity.TypeId, _activityModel.Activity.SubTypeId));
        // Only these challenge types get a target distance, and _challengeOptions must be set by
        // this point.
        if(_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.ClosestToPin
        || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive
        || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.Bullseye) {
            _activityModel.Activity.DistanceToTarget = _challengeOptions.GetYardsToPin();
            _activityModel.Activity.IsDirty = true;
            DatabaseManager.InsertOrUpdate(_activityModel.Activity);
        }
    }
}
