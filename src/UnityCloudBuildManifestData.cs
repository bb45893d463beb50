/*
 * A plain serializable record of build manifest fields, all stored as strings, such as commit,
 * branch and build number.
 */
using System;
using UnityEngine;

[Serializable] public class UnityCloudBuildManifestData
{
    public string scmCommitId;
    public string scmBranch;
    public string buildNumber;
    public string buildStartTime;
    public string projectId;
    public string bundleId;
    public string unityVersion;
    public string xcodeVersion;
    public string cloudBuildTargetName;
}
