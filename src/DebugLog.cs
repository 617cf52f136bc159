/*
 * Debug-only logging helpers. Because of Conditional("DEBUG"), every call is stripped when DEBUG
 * is undefined. Append and AppendLine collect text in the shared static buffer. One of the flush
 * methods then sends the whole buffer to the console at a chosen severity and empties it.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Text;

public static class DebugLog
{
  /// <summary>
  /// Shared by every caller. Text appended from different places is combined and written out by
  /// whichever flush runs next.
  /// </summary>
  public static StringBuilder m_buffer = new StringBuilder();

  #region methods for Error
  [Conditional("DEBUG")]
  public static void Error(string format, params object[] args)
  {
  }

  [Conditional("DEBUG")]
  public static void Error(UnityEngine.Object context, string format, params object[] args)
  {
    // Formatting uses string.Format, so literal braces in the format must be written doubled.
    var message = string.Format(format, args);
    UnityEngine.Debug.LogError(message, context);
  }
  #endregion


  #region methods for Warn
  [Conditional("DEBUG")]
  public static void Warn(string format, params object[] args)
  {
  }

  [Conditional("DEBUG")]
  public static void Warn(UnityEngine.Object context, string format, params object[] args)
  {
    var message = string.Format(format, args);
    UnityEngine.Debug.LogWarning(message, context);
  }
  #endregion


  #region methods for Info
  [Conditional("DEBUG")]
  public static void Info(string format, params object[] args)
  {
  }

  [Conditional("DEBUG")]
  public static void Info(UnityEngine.Object context, string format, params object[] args)
  {
    var message = string.Format(format, args);
    UnityEngine.Debug.Log(message, context);
  }
  #endregion


  #region methods for Append
  [Conditional("DEBUG")]
  public static void Append(string format, params object[] args)
  {
    var message = string.Format(format, args);
    // Nothing is written until a flush, so text appended but never flushed is never logged.
    m_buffer.Append(message);
  }

  [Conditional("DEBUG")]
  public static void AppendLine(string format, params object[] args)
  {
    var message = string.Format(format, args);
    m_buffer.AppendLine(message);
  }
  #endregion


  #region methods for Flush
  [Conditional("DEBUG")]
  public static void ErrorFlush()
  {
  }

  [Conditional("DEBUG")]
  public static void ErrorFlush(UnityEngine.Object context)
  {
    // Logs everything appended since the previous flush as a single entry.
    UnityEngine.Debug.LogError(m_buffer.ToString(), context);
    // Setting Length to 0 clears the buffer so the next message starts empty.
    m_buffer.Length = 0;
  }

  [Conditional("DEBUG")]
  public static void WarnFlush()
  {
  }

  [Conditional("DEBUG")]
  public static void WarnFlush(UnityEngine.Object context)
  {
    UnityEngine.Debug.LogWarning(m_buffer.ToString(), context);
    m_buffer.Length = 0;
  }

  [Conditional("DEBUG")]
  public static void InfoFlush()
  {
  }

  [Conditional("DEBUG")]
  public static void InfoFlush(UnityEngine.Object context)
  {
    UnityEngine.Debug.Log(m_buffer.ToString(), context);
    m_buffer.Length = 0;
  }
  #endregion
}
