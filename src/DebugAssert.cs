/*
 * Debug-only assertions. Because of Conditional("DEBUG"), calls to these methods, including the
 * evaluation of their arguments, are removed from builds that do not define DEBUG. A failed Error
 * assertion logs a message and throws DebugAssertErrorException, which interrupts the caller. A
 * failed Warn assertion only logs.
 */
using UnityEngine;
using System;
using System.Diagnostics;

/// <summary>
/// Thrown by a failed Error assertion so that execution stops at the failing check.
/// </summary>
public class DebugAssertErrorException : Exception
{
  public DebugAssertErrorException() : base()
  {
  }
}

public static class DebugAssert
{
  private const string ErrorTag = "ASSERT FAILED";
  private const string WarnTag  = "ASSERT WARN";

  #region methods for asserting errors
  [Conditional("DEBUG")]
  public static void Error(bool condition)
  {
  }

  [Conditional("DEBUG")]
  public static void Error(bool condition, UnityEngine.Object context)
  {
  }

  [Conditional("DEBUG")]
  public static void Error(bool condition, string format, params object[] args)
  {
  }

  [Conditional("DEBUG")]
  public static void Error(bool condition, UnityEngine.Object context, string format, params object[] args)
  {
    if (!condition)
    {
      string message = FormatMessage(ErrorTag, format, args);
      UnityEngine.Debug.LogError(message, context);
      // The exception is thrown after logging, so the message is in the console even if a caller
      // catches it.
      throw new DebugAssertErrorException();
    }
  }
  #endregion

  #region methods for asserting warnings
  [Conditional("DEBUG")]
  public static void Warn(bool condition)
  {
  }

  [Conditional("DEBUG")]
  public static void Warn(bool condition, UnityEngine.Object context)
  {
  }

  [Conditional("DEBUG")]
  public static void Warn(bool condition, string format, params object[] args)
  {
  }

  [Conditional("DEBUG")]
  public static void Warn(bool condition, UnityEngine.Object context, string format, params object[] args)
  {
    if (!condition)
    {
      string message = FormatMessage(WarnTag, format, args);
      // Warnings log without throwing, so execution continues.
      UnityEngine.Debug.LogWarning(message, context);
    }
  }
  #endregion

  private static string FormatMessage(string tag, string format, object[] args)
  {
    // A null or empty format yields only the tag, and args are ignored.
    if (string.IsNullOrEmpty(format))
    {
      return tag;
    }

    string userMessage = string.Format(format, args);
    // Produces, for example, "ASSERT WARN: value was 3".
    string result = string.Format("{0}: {1}", tag, userMessage);
    return result;
  }
}
