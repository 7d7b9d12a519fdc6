/*
 * Reflection and conversion helpers: assembly and file version text for a type, simple-type
 * checks, casting or converting an object to T, the caller's method name from the stack, and a
 * dictionary copy that clones each key and value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace Support
{
  // http://support.microsoft.com/kb/821553
  // http://www.dotnetperls.com/deep-clone
  //
  public class Instance
  {
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "serializable")]
    private static object This = new object();
    private static MemoryStream Memory = new MemoryStream();
    private static BinaryFormatter Serializer = new BinaryFormatter();

    public static string GetTypeInformation(Type type)
    {
      AssemblyName assemblyName = Assembly.GetAssembly(type).GetName();
      string codeBase = assemblyName.CodeBase.Replace("file:///", "").Replace("/", "\\");
      FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(codeBase);
      string build = "Release";
      // The build label is fixed, and the type name comes first in the output although it is
      // argument 5.
      return string.Format("Type={5}\tFile={0} {1} ({4})\tAssembly=\"{2}\" {3}", fileVersionInfo.InternalName, fileVersionInfo.FileVersion, assemblyName.Name, assemblyName.Version.ToString(), build, type.ToString());
    }

    public static string GetTypeInformationFile(Type type)
    {
      AssemblyName assemblyName = Assembly.GetAssembly(type).GetName();
      string codeBase = assemblyName.CodeBase.Replace("file:///", "").Replace("/", "\\");
      FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(codeBase);
      string build = "Release";
      return string.Format("{0} {1} ({2})", fileVersionInfo.InternalName, fileVersionInfo.FileVersion, build);
    }

    public static string GetTypeInformationAssembly(Type type)
    {
      AssemblyName assemblyName = Assembly.GetAssembly(type).GetName();
      return string.Format("{0} {1}", assemblyName.Name, assemblyName.Version.ToString());
    }

    public static string GetTypeInformationName(Type type)
    {
      return type.ToString();
    }

    public static bool HasSimpleType(object value)
    {
      return IsSimpleType(value.GetType());
    }

    public static bool IsSimpleType(Type type)
    {
      // Only primitives and string count; decimal and DateTime are not primitive, so they give
      // false.
      return type.IsPrimitive || type.Equals(typeof(string));
    }

    public static T Value<T>(object item)
    {
      T value = default(T);
      try
      {
        // An exact match is cast. Another primitive, such as int 5 asked as double, goes through
        // Convert.ChangeType. Null, or a non-primitive of another type, gives default(T), and so
        // does a failed conversion after it is logged.
        if (item is T)
        {
          value = (T)item;
        }
        else if (null != item && item.GetType().IsPrimitive)
        {
          value = (T)Convert.ChangeType(item, typeof(T));
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return value;
    }

    public static T Value<T>(object item, T invalid)
    {
      // No conversion happens here, so a boxed int asked as long gives invalid.
      return (item is T) ? (T)item : invalid;
    }

    //https://stackoverflow.com/questions/171970/how-can-i-find-the-method-that-called-the-current-method
    public static string CurrentLocation()
    {
      string location = "";
      try
      {
        // Frame 1 is the method that called CurrentLocation, not CurrentLocation itself.
        MethodBase method = new StackFrame(1).GetMethod();
        string namespaceName = string.Format("{0}.{1}", method.DeclaringType.Namespace, method.DeclaringType.Name);
        string methodName = string.Format("static {0}()", method.Name);
        location = string.Format("{0} : {1}", namespaceName, methodName);
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return location;
    }

    //https://stackoverflow.com/questions/18206468/a-better-way-to-clone-one-dictionary-to-another
    public static Dictionary<TKey, TValue> Copy<TKey, TValue>(Dictionary<TKey, TValue> source)
      where TKey : ICloneable
      where TValue : ICloneable
    {
      // The copy is only as deep as each type's Clone; a string's Clone returns the same instance.
      return source.ToDictionary(i => (TKey)i.Key.Clone(), i => (TValue)i.Value.Clone());
    }
  }
}
