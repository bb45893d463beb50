/*
 * Runs queued callbacks one at a time after per-job delays measured in frame time, and only while
 * an improvement game type is active. CreateDelayedJob enqueues into the shared DelayedJobsModel;
 * Update drives ProcessDelayedJobs, which holds one current job until its delay runs out.
 */
using System;
using UnityEngine;

public class DelayedJobsController : MonoBehaviour
{
    private DelayedJobsModel _delayedJobsModel;
    private GameTypeModel _gameTypeModel;

    /// <summary>
    /// Must run first: until then Update does nothing, and CreateDelayedJob fails on the unset
    /// model.
    /// </summary>
    public void Init(DelayedJobsModel delayedJobsModel, GameTypeModel gameTypeModel) {
        this._delayedJobsModel = delayedJobsModel;
        this._gameTypeModel = gameTypeModel;
    }

    public void CreateDelayedJob(Action action, float delay) {
        var newDelayedJob = new DelayedJob() {
            Delay = delay,
            MethodToCall = action
        };
        
        _delayedJobsModel.DelayedJobs.Enqueue(newDelayedJob);
    }

    /// <summary>
    /// Delays run back to back, not in parallel: jobs of 1s and 0.5s queued together fire at about
    /// 1s and 1.5s.
    /// </summary>
    private void ProcessDelayedJobs() {
        if (_delayedJobsModel.CurrentDelayedJob == null && _delayedJobsModel.DelayedJobs.Count >= 1) {
            _delayedJobsModel.CurrentDelayedJob = _delayedJobsModel.DelayedJobs.Dequeue();
        }

        if (_delayedJobsModel.CurrentDelayedJob == null) {
            return;
        }

        _delayedJobsModel.CurrentDelayedJob.Delay -= Time.deltaTime;
        if (_delayedJobsModel.CurrentDelayedJob.Delay <= 0) {
            _delayedJobsModel.CurrentDelayedJob.MethodToCall();
            _delayedJobsModel.CurrentDelayedJob = null;
        }
    }
    
    private void Update() {
        if (_gameTypeModel == null) {
            return;
        }
        
        if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.BagMapping 
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.SkillsAssessment 
            || _gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix) {
            ProcessDelayedJobs();
        } 
    }
}
