/*
 * Looks up a key by its value and formats string pairs as aligned "key = value" lines; both
 * methods log exceptions and return a fallback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Support
{
  public class Dictionaries
  {
    public static T FirstKey<T>(string value, Dictionary<T, string> dictionary, T invalid)
    {
      T key = invalid;
      try
      {
        IEnumerable<T> items = dictionary.Where(pair => pair.Value == value).Select(pair => pair.Key);
        // When no pair has the value, k is null and Instance.Value returns the invalid key.
        object k = 0 < items.Count() ? items.FirstOrDefault() : null;
        key = Instance.Value(k, invalid);
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return key;
    }

    public static List<string> Dump(Dictionary<string, string> dictionary)
    {
      return Dump(dictionary.ToList());
    }

    public static List<string> Dump(List<KeyValuePair<string, string>> items)
    {
      List<string> list = null;
      try
      {
        // c ends as the longest key length, at least 1, so keys "a" and "abc" give "  a = 1" and
        // "abc = 2"; a null list returns null.
        int c = 1;
        if (null != items)
        {
          list = new List<string>();
          foreach (KeyValuePair<string, string> pair in items)
          {
            if (c < pair.Key.Length)
            {
              c = pair.Key.Length;
            }
          }

          foreach (KeyValuePair<string, string> i in items)
          {
            list.Add(string.Format("{0} = {1}", i.Key.PadLeft(c), i.Value));
          }
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return list;
    }
  }
}
