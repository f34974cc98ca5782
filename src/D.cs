/*
 * Wraps Unity's Debug logging and NativeUtils. Every method except LogAlways is Conditional on
 * SHOW_LOGS, so in builds without that symbol the calls, including their argument expressions, are
 * dropped.
 */
using System.Diagnostics;
using PelnoNor.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;


/// <summary>
/// This class is a simple wrapper over Unity's <code>Debug.Log</code> family ot methods.
/// The functionality is the same, except calls are removed when the symbol SHOW_LOGS is
/// not defined.
/// 
/// By convention, any new project should contain a file called <code>D.cs</code> with
/// exactly this content in it.
/// </summary>
public static class D
{
    /// <summary>
    /// When true, Log prints nothing; the other methods ignore this flag.
    /// </summary>
    public static bool AlwaysUseNativeLog = false;

    [Conditional("SHOW_LOGS")]
    public static void Log(string message)
    {
        if (!AlwaysUseNativeLog)
        {
            Debug.Log(message);
        }
    }


    [Conditional("SHOW_LOGS")]
    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }


    [Conditional("SHOW_LOGS")]
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }


    /// <summary>
    /// Should not be called directly - use the <code>N.LogNative</code>,
    /// <code>N.LogNativeIOS</code> or <code>N.LogNativeAndroid</code> methods instead.
    /// </summary>
    /// <param name="message">Message.</param>
    [Conditional("SHOW_LOGS")]
    public static void LogNative(string message)
    {
        NativeUtils.NativeLog(message);
    }


    /// <summary>
    /// Not conditional, so it prints in every build.
    /// </summary>
    public static void LogAlways(string message)
    {
        Debug.Log(message);
    }
}
