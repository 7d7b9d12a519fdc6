using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Support
{
  //http://msdn.microsoft.com/en-us/library/aa903373.aspx
  public class Strings
  {
    /// <summary>
    /// Escapes the backslash, NUL, CR and LF so that a value always fits on one line of a settings
    /// file; null or empty input gives "".
    /// </summary>
    public static string Serialize(string text)
    {
      string output = "";
      try
      {
        if (false == string.IsNullOrEmpty(text))
        {
          output = text.Replace("\\", "\\\\").Replace("\0", "\\0").Replace("\r", "\\r").Replace("\n", "\\n");
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return output;
    }

    public static string Deserialize(string text)
    {
      string output = "";
      try
      {
        if (false == string.IsNullOrEmpty(text))
        {
          // The reverse of Serialize in one pass from the left, so an escaped backslash is never
          // read as the start of another escape.
          output = Regex.Replace(text, @"\\[\\0rn]", match => @"\\" == match.Value ? @"\" : @"\0" == match.Value ? "\0" : @"\r" == match.Value ? "\r" : "\n");
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return output;
    }

    public static string Text<T>(object item)
    {
      return Text<T>(item, null);
    }

    public static string Text<T>(object item, string format)
    {
      string text = "";
      try
      {
        if (item is T)
        {
          // Null and DBNull both yield ""; any other non-T value is converted with Instance.Value.
          text = string.IsNullOrEmpty(format) ? item.ToString() : string.Format(format, (T)item);
        }
        else if (null != item && false == item is DBNull)
        {
          text = string.IsNullOrEmpty(format) ? Instance.Value<T>(item).ToString() : string.Format(format, Instance.Value<T>(item));
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return text;
    }
  }
}
