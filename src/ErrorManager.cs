/*
 * Forwards Unity log errors and exceptions to the backend through
 * RaceCentralClient.UtilApi.SendError, using duplicate suppression and a send cooldown held in
 * static state. A message is sent only if it is not already in errorCache, no send happened in the
 * last 10 seconds, and it does not contain WSocket_OnError. Every new message is cached whether
 * sent or not, and the cache empties every 10 seconds. A message dropped during cooldown is
 * therefore not retried until it is logged again after a clear.
 */
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using RaceCentral.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ErrorManager : MonoBehaviour {

    private static Guid errorGuid;
    private static bool cooldown;
    private static float timer = 0f;
    private static List<string> errorCache = new List<string>();
    private static List<string> optionalCache = new List<string>();

    private void Start()
    {
        InvokeRepeating("ClearCache", 10f, 10f);
    }

    private void OnEnable()
    {
        Application.logMessageReceived += ErrorHandler;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= ErrorHandler;
    }

    private void Update()
    {
        // Cooldown ends once more than 10 seconds of frame time have passed since the last send.
        if(cooldown)
        {
            timer += Time.deltaTime;
            if(timer > 10f)
            {
                cooldown = false;
                timer = 0f;
            }
        }
    }

    /// <summary>
    /// Sends the message tagged SELF_RAISED, then runs the optional callback.
    /// </summary>
    public static void ShowFatalError(string message, string header = null, Action callback = null)
    {
        RaceCentralClient.UtilApi.SendError(message, "SELF_RAISED");
        if (callback != null)
        {
            callback();
        }
    }

    public static void SendError(Exception ex)
    {
        if (ex != null)
            RaceCentralClient.UtilApi.SendError(ex.Message, "SELF_RAISED");
    }

    private static void SetErrorMessage(string message, string optionalInfo = "No info")
    {
        if (!errorCache.Contains(message))
        {
            errorCache.Add(message);
            optionalCache.Add(optionalInfo);

            if (!cooldown && !message.Contains("WSocket_OnError"))
            {
                RaceCentralClient.UtilApi.SendError(message, optionalInfo);
                cooldown = true;
            }
        }
    }

    private void ClearCache()
    {
        errorCache.Clear();
        optionalCache.Clear();
    }

    private void ErrorHandler(string logString, string stackTrace, LogType logType)
    {
        if (logType == LogType.Error || logType == LogType.Exception)
        {   
            SetErrorMessage(logString, stackTrace);
        }
    }
}
