/*
 * Counts the decimal digits of an integer from its base-10 logarithm, with zero counted as one
 * digit.
 */
using System;

namespace Support
{
  public class Integers
  {
    public static int CountDigits(uint number)
    {
      int count = 0;
      try
      {
        // Gotcha: Log10(0) = -infinity
        // 100987 has 6 digits, Log10(100000)=5
        count = 0 == number ? 1 : (int)Math.Floor(Math.Log10(number) + 1);
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return count;
    }

    /// <summary>
    /// The sign is not counted, and Abs is taken as double so int.MinValue does not overflow; -345
    /// gives Log10(345) ≈ 2.54 and so 3 digits.
    /// </summary>
    public static int CountDigits(int number)
    {
      int count = 0;
      try
      {
        // Gotcha: Log10(0) = -infinity
        // 100987 has 6 digits, Log10(100000)=5
        count = 0 == number ? 1 : (int)Math.Floor(Math.Log10(Math.Abs((double)number)) + 1);
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return count;
    }
  }
}
