/*
 * Passes framework messages to a single settable callback and drops Notice messages unless console
 * reporting is on. The reporting flag starts from the build settings when the class is first used
 * and can be changed later.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Reports all the errors done within the framework.
/// </summary>
public class F2ULogManager
{
    #region Delegates & Enums
    public delegate void OnLogDelegate(string message, F2ULogManager.Type type);
    
    public enum Type
    {
        Notice = 0,     // Informational - No problem
        Warning = 1,    // No Critical - Problem
        Error = 2       // Critical - Problem
    }
    #endregion Delegates & Enums
    
    /// <summary>
    /// A single delegate; with none set, every message is dropped.
    /// </summary>
    private static OnLogDelegate _onLog;
    private static bool _isConsoleReportingEnabled = false;
    private static List<string> _errors;
    private static List<string> _warnings;

	/// <summary>
	/// Reading the build settings here means the first use of this class also creates
	/// F2UBuildSettings.Instance if it does not exist yet.
	/// </summary>
	static F2ULogManager()
	{
        _isConsoleReportingEnabled = F2UBuildSettings.Instance.IsConsoleReportingEnabled;
        _errors = new List<string>();
        _warnings = new List<string>();
    }
    
    public static OnLogDelegate OnLog
	{
		get { return _onLog;  }
		set { _onLog = value; }
	}

    public static List<string> Errors
    {
        get { return _errors; }
    }

    public static List<string> Warnings
    {
        get { return _warnings; }
    }

    public static bool IsConsoleReportingEnabled
    {
        set { _isConsoleReportingEnabled = value; }
        get { return _isConsoleReportingEnabled; }
    }

    private static void Log(string message, F2ULogManager.Type type, Object gameObject = null)
    {
        if (OnLog != null)
        {
            OnLog(message, type);
        }
    }

    public static void F2ULog(string message, F2ULogManager.Type type, Object gameObject = null)
    {
        // Warnings and errors always reach Log; notices only do while reporting is enabled.
        if (!IsConsoleReportingEnabled && type == Type.Notice)
        {
            return;
        }
        
        Log(message, type, gameObject);
    }
}
