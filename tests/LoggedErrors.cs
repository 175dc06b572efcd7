using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The errors and exceptions the game logs from creation until disposed; a fixture fails the test
/// that leaves any.
/// </summary>
public sealed class LoggedErrors : List<string>, IDisposable
{
    public LoggedErrors() => Application.logMessageReceived += OnLog;

    void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Add(message);
    }

    public void Dispose() => Application.logMessageReceived -= OnLog;
}
