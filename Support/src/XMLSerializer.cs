/*
 * Holds a static instance and last-error text, and calls a public generic method by name with a
 * type argument chosen at runtime.
 */
using System;

namespace Support
{
  public class XMLSerializer
  {
    private static XMLSerializer s_XMLSerializer = new XMLSerializer();
    private static string s_LastError = "";

    public static string LastErrorStatic()
    {
      return s_LastError;
    }

    public object CallTypedMethod(string method, Type t, object[] parameter)
    {
      // The named method must be public and generic, with one type parameter that t fills.
      return GetType().GetMethod(method).MakeGenericMethod(t).Invoke(this, parameter);
    }      
  }
}
