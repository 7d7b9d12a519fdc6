/*
 * Reads facts about executable files and starts them. It takes a build timestamp from fixed header
 * offsets, checks a file's first two bytes, and normalizes paths so files can be compared. It also
 * launches a process, refusing to start the running program again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Support
{
  public class Executable
  {
    public static DateTime LinkerTimestamp()
    {
      return LinkerTimestamp(Assembly.GetCallingAssembly().Location);
    }

    public static DateTime LinkerTimestamp(string location)
    {
      DateTime linker = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      byte[] buffer = new byte[2048];
      Stream stream = null;
      int offset;
      int seconds;
      try
      {
        stream = new FileStream(location, FileMode.Open, FileAccess.Read);
        stream.Read(buffer, 0, 2048);
        // The 32-bit value at offset 60 is used as a position, and the seconds are read 8 bytes
        // past it, counted from the Unix epoch.
        offset = BitConverter.ToInt32(buffer, 60);
        seconds = BitConverter.ToInt32(buffer, offset + 8);
        linker = linker.AddSeconds(seconds).ToLocalTime();
      }
      catch (Exception e)
      {
        // On any failure, such as a position beyond the 2048-byte buffer, the epoch is returned
        // still in UTC.
        Log.Write(e.ToString());
      }
      finally
      {
        if (null != stream)
        {
          stream.Close();
        }
      }
      return linker;
    }

    public static bool IsExecutable(string fileName)
    {
      bool isExecutable = false;
      byte[] frame = new byte[2];
      Stream stream = null;
      try
      {
        if (File.Exists(fileName))
        {
          stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
          stream.Read(frame, 0, 2);
        }
        // A missing or too-short file leaves frame zeroed, so the test is false.
        isExecutable = 77 == frame[0] && 90 == frame[1];
        Log.Write(fileName + (isExecutable ? " is" : " is not") + " executable.");
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      finally
      {
        if (null != stream)
        {
          stream.Close();
        }
      }
      return isExecutable;
    }

    /// <summary>
    /// Convert '\\?\' or '\\.\' or file:/// URL to actual directory path.
    /// http://stackoverflow.com/questions/3553367/
    /// </summary>
    public static string NormalizePath(string path)
    {
      string outcome = "";
      try
      {
        // The path is uppercased and stripped of trailing separators, so two spellings of one path
        // compare equal; a relative path makes Uri throw and gives "".
        outcome = Path.GetFullPath(new Uri(path).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return outcome;
    }

    public static bool Start(string exeFileName)
    {
      bool success = false;
      try
      {
        if (NormalizePath(Application.ExecutablePath) != NormalizePath(exeFileName))
        {
          // Disposing the Process object releases only its handle; the started process keeps
          // running.
          using (Process process = new Process { StartInfo = { FileName = exeFileName, WindowStyle = ProcessWindowStyle.Normal, WorkingDirectory = Environment.CurrentDirectory } }) success = process.Start();
          if (success)
          {
            Log.Write("\r\nStarted process : " + exeFileName);
          }
          else
          {
            Log.Write("Process resource is reused for " + exeFileName);
          }
        }
        else
        {
          Log.Write("Refused to start '" + exeFileName + "' recursive!");
        }
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return success;
    }
  }
}
