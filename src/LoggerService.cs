/*
 * Thin wrapper over Unity's Debug logging that prefixes every message with the owner's type name
 * in red rich-text markup. The two constructors differ only in how they get the type. Every public
 * method funnels into MyLog, which picks the Debug call by LogType.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LoggerService
{
    private readonly string prefix;
    
    public LoggerService(Type sType)
    {
        // For example, a logger built for RealStore prints "RealStore: " in red before each
        // message.
        prefix = string.Format("<color=red>{0}: </color>", sType.Name);
    }

    public LoggerService(object o)
    {
        prefix = string.Format("<color=red>{0}: </color>", o.GetType().Name);
    }

    public void Log(string message)
    {
        MyLog(LogType.Log, message);
    }
    public void Log(string message, Object context)
    {
        MyLog(LogType.Log, message, context);
    }
    public void LogFormat(string format, params object[] args)
    {
        MyLog(LogType.Log, string.Format(format, args));
    }
    
    public void LogError(string message) 
    { 
        MyLog(LogType.Error, message);
    }
    public void LogError(string message, Object context)
    {
        MyLog(LogType.Error, message, context);
    }
    public void LogErrorFormat(Object context, string format, params object[] args)
    {
        MyLog(LogType.Error, string.Format(format, args), context);
    }
     
    private void MyLog(LogType logType, string message, Object context = null)
    {
        string m = prefix + message;
        // The public methods pass only Log or Error. Exception also maps to an error, Warning maps
        // to a warning, and anything else becomes a plain log.
        switch (logType)
        {
            case LogType.Error:
            case LogType.Exception:
                Debug.LogError(m, context);
                break;
            case LogType.Warning:
                Debug.LogWarning(m, context);
                break;
            default:
                Debug.Log(m, context);
                break;
        }
    }
}
