/*
 * Declares plain serializable data holders: a response carrying one prompt id, application-wide
 * settings with prompt history and a project list, and per-project settings that repeat the prompt
 * and generation fields. They hold only public fields and contain no logic.
 */
using System;
using TriLibCore;
using TriLibCore.General;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using WebSocketSharp;

[Serializable]
public class ResponseData
{
    public string prompt_id;
}

[Serializable]
public class AppSettings
{
    public int SeedValue;
    public int FaceCountValue;
    public string CheckpointValue;
    public int StepsValue;
    public string LoraValue;
    public string OutputPath;
    public string PromptText;
    public float LoraStrengthValue;
    public System.Collections.Generic.List<string> PromptHistory;
    /// <summary>
    /// Each entry repeats a subset of the fields above and adds a display name and an image file
    /// name.
    /// </summary>
    public System.Collections.Generic.List<ProjectSettings> Projects;
    public int OctreeResolutionIndex;
    public string ActivationCode;
}

[Serializable]
public class ProjectSettings
{
    public string DisplayName;
    public string PromptText;
    public string ImageFileName;
    public int StepsValue;
    public int SeedValue;
    public int FaceCountValue;
    public float LoraStrengthValue;
    public string CheckpointValue;
    public string LoraValue;
}
