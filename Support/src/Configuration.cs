/*
 * Keeps string settings in a dictionary and saves them to, or reloads them from, a UTF-8 text file
 * with one "key = value" line per setting, each side escaped by Strings.Serialize. Keys in
 * DoNotStore are skipped both when writing and when reading. The startup folder and startup file
 * keys are always added to that list, so they live only in memory. The short save and load
 * overloads use the folder and file name fixed by Initialize, and every save or load logs any
 * exception and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Support
{
  public class Configuration
  {
    private List<string> DoNotStore;
    private string FileName;
    private string FolderName;
    private Dictionary<string, string> Settings;

    public static string StartupFileKey
    {
      get { return "StartupFile"; }
    }

    public static string StartupFolderKey
    {
      get { return "StartupFolder"; }
    }

    public string FullName
    {
      get { return Path.Combine(FolderName, FileName); }
    }

    public string StartupFile
    {
      // Joins the startup folder and file, by default the executable's directory and
      // "Startup.txt"; Program.Setup reads this file to decide whether to launch another process.
      get { return Path.Combine(Settings[StartupFolderKey], null != Settings ? Settings[StartupFileKey] : ""); }
    }

    public object this[string key]
    {
      get { return Settings.ContainsKey(key) ? Settings[key] : null; }
      // Values are stored as their ToString() text, so setting 800 stores "800", which GetInteger
      // parses back.
      set
      {
        if (Settings.ContainsKey(key))
        {
          Settings[key] = value.ToString();
        }
        else
        {
          Settings.Add(key, value.ToString());
        }
      }
    }


    public string Get(string key)
    {
      return Settings.ContainsKey(key) ? Settings[key] : "";
    }

    /// <summary>
    /// A missing key and text that is not a whole number both give 0, because TryParse leaves value
    /// at 0 on failure.
    /// </summary>
    public int GetInteger(string key)
    {
      int value = 0;
      if (Settings.ContainsKey(key))
      {
        int.TryParse(Settings[key], out value);
      }
      return value;
    }

    public Configuration()
    {
      Initialize(null, null, null);
    }

    public Configuration(string[] doNotStore)
    {
      Initialize(doNotStore, null, null);
    }

    public Configuration(string[] doNotStore, string folder, string fileName)
    {
      Initialize(doNotStore, folder, fileName);
    }

    private void Initialize(string[] doNotStore, string folder, string fileName)
    {
      DoNotStore = null != doNotStore ? doNotStore.ToList() : new List<string>();
      // For an executable App.exe the default name is "App_cfg.txt".
      FileName = string.IsNullOrEmpty(fileName) ? Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "_cfg.txt" : fileName;
      // Without a valid folder this falls back to the executable's directory.
      FolderName = !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : new FileInfo(Application.ExecutablePath).DirectoryName;
      Settings = new Dictionary<string, string>();
      Settings[StartupFolderKey] = new FileInfo(Application.ExecutablePath).DirectoryName;
      Settings[StartupFileKey] = "Startup.txt";

      // The startup keys are added here, so they are excluded even when the caller's list omits
      // them.
      DoNotStore.Add(StartupFolderKey);
      DoNotStore.Add(StartupFileKey);
    }

    public bool SaveToFile()
    {
      return SaveToFile(FolderName, FileName);
    }

    public bool SaveToFile(string fileName)
    {
      return SaveToFile(FolderName, fileName);
    }

    public bool SaveToFolder(string folder)
    {
      return SaveToFile(folder, FileName);
    }

    public bool SaveToFile(string folder, string fileName)
    {
      bool success = false;
      try
      {
        if (false == Directory.Exists(folder))
        {
          Directory.CreateDirectory(folder);
        }

        // Only the name part of fileName is kept, so folder "C:\cfg" with "D:\x\a.txt" writes
        // "C:\cfg\a.txt".
        string primary = Path.Combine(folder, new FileInfo(fileName).Name);
        if (File.Exists(primary))
        {
          // The old file is deleted first, so the writer, although opened in append mode, produces
          // a file holding only the current settings.
          File.Delete(primary);
        }
        Log.Write("\r\nWriting configuration to file : " + primary);

        using (StreamWriter writer = new StreamWriter(primary, true, Encoding.UTF8))
        {
          foreach (KeyValuePair<string, string> item in Settings)
          {
            if (false == DoNotStore.Contains(item.Key))
            {
              // Log.Write returns its text, so each stored line is logged and written in one step.
              writer.WriteLine(Log.Write(Strings.Serialize(item.Key) + " = " + Strings.Serialize(item.Value.ToString())));
            }
          }
        }

        success = true;
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return success;
    }

    public bool LoadFromFile()
    {
      return LoadFromFile(FileName);
    }

    public bool LoadFromFile(string fileName)
    {
      return LoadFromFile(FolderName, fileName);
    }

    public bool LoadFromFolder(string folder)
    {
      return LoadFromFile(folder, FileName);
    }

    public bool LoadFromFile(string folder, string fileName)
    {
      bool success = false;
      try
      {
        // The folder is created even when only reading; a missing file then makes the StreamReader
        // throw, and the method returns false.
        if (false == Directory.Exists(folder))
        {
          Directory.CreateDirectory(folder);
        }

        string primary = Path.Combine(folder, new FileInfo(fileName).Name);
        Log.Write("\r\nReading configuration from file : " + primary);
        using (StreamReader reader = new StreamReader(primary))
        {
          while (0 <= reader.Peek())
          {
            string row = reader.ReadLine();
            // The split is at the first " = ", so a value may itself contain " = ": "Title = a =
            // b" gives p 5, key "Title" and value "a = b". Lines without the separator, or
            // starting with it, are skipped.
            int p = row.IndexOf(" = ");
            if (0 < p && 3 < row.Length)
            {
              string key = Strings.Deserialize(row.Substring(0, p));
              string value = Strings.Deserialize(row.Substring(p + 3, row.Length - p - 3));
              if (false == DoNotStore.Contains(key))
              {
                // Loaded keys overwrite current ones, and settings absent from the file keep their
                // values.
                Settings[key] = value;
                Log.Write(row);
              }
            }
          }
        }
        success = true;
      }
      catch (Exception e)
      {
        Log.Write(e.ToString());
      }
      return success;
    }
  }
}
