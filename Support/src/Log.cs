/*
 * Collects text lines in memory and appends them to a UTF-8 log file only when Flush is called.
 * The first Log constructed becomes the static Recorder, which receives the static Write calls
 * used across the library. Before any Log exists, Write only returns its text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Support
{
  public class Log
  {
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "asrt")]
    public static Log Recorder;

    private string m_FileName;
    private string UserDataFolder;
    private List<string> Cache;

    public string FileName
    {
      get
      {
        if (string.IsNullOrEmpty(m_FileName))
        {
          // Resolved on first read: an empty name becomes "<exe name>_log.txt" in the user's
          // application data folder.
          m_FileName = Path.Combine(UserDataFolder, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "_log.txt");
        }
        return m_FileName;
      }
      private set { m_FileName = value; }
    }

    public Log()
    {
      Initialize("");
    }

    public Log(string logFileName)
    {
      Initialize(logFileName);
    }

    private void Initialize(string logFileName)
    {
      try
      {
        FileName = logFileName;
        UserDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        Cache = new List<string>();

        if (null == Recorder)
        {
          Recorder = this;
        }
      }
      catch (Exception e)
      {
        Write(e.ToString());
      }
    }

    public static string Write(string text)
    {
      if (null != Recorder)
      {
        Recorder.Record(text);
      }
      // Returning the text lets callers log a value and use it in the same expression.
      return text;
    }

    public string Record(string text)
    {
      Cache.Add(text);
      return text;
    }

    public void ClearFile()
    {
      try
      {
        File.Delete(FileName);
      }
      catch (Exception)
      {
      }
    }

    public bool Flush()
    {
      bool success = true;
      try
      {
        // The file is opened in append mode. The cache is emptied only after every line is
        // written; on failure it is kept and false is returned.
        using (StreamWriter writer = new StreamWriter(FileName, true, Encoding.UTF8))
        {
          foreach (string i in Cache)
          {
            writer.WriteLine(i);
          }
          Cache.Clear();
        }
      }
      catch (Exception)
      {
        success = false;
      }

      return success;
    }
  }
}
