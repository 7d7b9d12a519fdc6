/*
 * Static helpers that compare enum values across types, turn them into numbers, names and
 * descriptions, and count their digits or characters. Errors are logged and a default such as
 * false or "" is returned.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Support
{
  //https://stackoverflow.com/questions/1006224/compare-enums-of-different-types
  //http://www.codeforexample.com/net/get-description-value-in-enum
  //
  public class Enums
  {
    public static bool Equals(Enum a, Enum b)
    {
      bool match = false;
      try
      {
        // Both values must have the same full type name. They are compared as decimal, so any
        // underlying integer type, even ulong, converts without loss.
        match = null == a || null == b ? false : a.GetType().FullName == b.GetType().FullName && Convert.ToDecimal(a) == Convert.ToDecimal(b);
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return match;
    }

    public static int GetID(Enum item)
    {
      return null == item ? -1 : Convert.ToInt32(item);
    }

    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters"), 
    SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public static string GetFullName(Enum item)
    {
      string label = "";
      try
      {
        // A nested type's '+' becomes '.', so Outer+Color.Red gives "Outer.Color.Red".
        label = null == item ? "NULL" : string.Format("{0}.{1}", item.GetType().FullName.Replace('+', '.'), item.ToString());
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return label;
    }

    public static string GetItemName(Enum item)
    {
      return null == item ? "NULL" : item.ToString();
    }

    public static string GetItemDeclaration(Enum item)
    {
      string label = "NULL";
      try
      {
        if (null != item)
        {
          label = item.GetType().FullName;
          // For a nested enum the text before '+' is the declaring type; a top-level enum keeps
          // its own full name.
          int i = label.IndexOf('+');
          if (0 < i)
          {
            label = label.Substring(0, i);
          }
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return label;
    }

    public static string GetDescription(Enum value)
    {
      string description = "";
      try
      {
        if (null != value)
        {
          // A value that matches no single field, such as a combined flags value, gives a null
          // field, so the ToString text is returned.
          FieldInfo field = value.GetType().GetField(value.ToString());
          DescriptionAttribute descriptionAttribute = GetDescriptionAttribute(field);
          description = null == descriptionAttribute ? value.ToString() : descriptionAttribute.Description;
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return description;
    }

    public static DescriptionAttribute GetDescriptionAttribute(FieldInfo field)
    {
      DescriptionAttribute description = null;
      try
      {
        if (null != field)
        {
          Attribute attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
          if (attribute is DescriptionAttribute)
          {
            description = (DescriptionAttribute)attribute;
          }
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return description;
    }

    public static int CountDigits(Enum item)
    {
      // Null goes through GetID as -1, which counts as 1 digit.
      return Integers.CountDigits(GetID(item));
    }

    public static int CountChars(Enum item)
    {
      // Counts the characters of the value's name, not of its number.
      return item.ToString().Length;
    }
  }
}
