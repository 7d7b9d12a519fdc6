/*
 * Runs a program's startup sequence. It records a header to the log, builds a Configuration from
 * defaults and command-line switches, and reads the first line of the startup file as the path of
 * another executable. If that path is an executable other than the running one and debugging is
 * off, it is launched and run is skipped; otherwise the log is flushed and run gets the settings.
 * Either way, the termination time is recorded and flushed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Support
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
  public static class Program
  {
    /// <summary>
    /// Indexed by EnumParameter, so both lists must keep the same order.
    /// </summary>
    private static string[] Parameter = new string[] { "/StartupFile", "/StartupFolder" };

    private enum EnumParameter
    {
      StartupFile,
      StartupFolder,
    }

    private static string PRODUCT = string.Format("{0} {1}", Application.ProductName, Application.ProductVersion);

    public delegate void MethodRun(Configuration settings);

    [STAThread]
    [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "log")]
    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "w")]
    public static void Setup(MethodRun run, string[] args, Dictionary<string, string> configuration, string[] doNotStore)
    {
      Setup(run, args, configuration, doNotStore, false);
    }

    [STAThread]
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"),
    SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "paras"),
    SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "log"),
    SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope"),
    SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes"),
    SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "w")]
    public static void Setup(MethodRun run, string[] args, Dictionary<string, string> configuration, string[] doNotStore, bool debugExecutable)
    {
      // Created first so that, if no Log exists yet, it becomes Log.Recorder and also receives the
      // Log.Write calls made by the helpers below.
      Log log = new Log();
      DateTime dateEXE = Executable.LinkerTimestamp(Application.ExecutablePath);
      DateTime dateLIB = Executable.LinkerTimestamp();
      log.Record(string.Format("     Start : {0}, {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString()));
      log.Record(string.Format("Executable : {0}", Application.ExecutablePath));
      log.Record(string.Format("   Version : {0}", PRODUCT));
      log.Record(string.Format(" Exe-Build : {0}, {1}", dateEXE.ToLongDateString(), dateEXE.ToLongTimeString()));
      log.Record(string.Format("   Library : {0}", Instance.GetTypeInformationFile(typeof(Program))));
      log.Record(string.Format(" Lib-Build : {0}, {1}", dateLIB.ToLongDateString(), dateLIB.ToLongTimeString()));
      log.Record(string.Format(" Directory : {0}", Environment.CurrentDirectory));
      Configuration settings = new Configuration(doNotStore);
      string executable = Application.ExecutablePath;
      bool startStartupFile = false;
      string startupFile = "";
      string parameter = "";
      string indent = " Parameter : ";
      foreach (string arg in args)
      {
        log.Record(indent + arg);
        indent = "             ";
      }

      if (null != configuration)
      {
        foreach (KeyValuePair<string, string> pair in configuration)
        {
          // Caller defaults replace the built-in startup values, and the command-line switches
          // below replace both.
          settings[pair.Key] = pair.Value;
        }
      }

      // Contains allows text before the switch; for "/StartupFolder=C:\Apps" argStart is 15 and
      // the folder is "C:\Apps". An empty value after '=' leaves the setting unchanged.
      if (!string.IsNullOrEmpty(parameter = args.FirstOrDefault(p => { return p.Contains(Parameter[(int)EnumParameter.StartupFolder] + "="); })))
      {
        int argStart = parameter.IndexOf('=') + 1;
        if (argStart < parameter.Length)
        {
          // These keys are in DoNotStore, so switch values never reach the saved configuration.
          settings[Configuration.StartupFolderKey] = parameter.Substring(argStart, parameter.Length - argStart);
        }
      }

      if (!string.IsNullOrEmpty(parameter = args.FirstOrDefault(p => { return p.Contains(Parameter[(int)EnumParameter.StartupFile] + "="); })))
      {
        int argStart = parameter.IndexOf('=') + 1;
        if (argStart < parameter.Length)
        {
          settings[Configuration.StartupFileKey] = parameter.Substring(argStart, parameter.Length - argStart);
        }
      }
       
      log.Record(string.Format("   Startup : {0}", settings.StartupFile));
      if (File.Exists(settings.StartupFile))
      {
        log.Record("\r\nReading startup file...");
        try
        {
          using (StreamReader reader = new StreamReader(settings.StartupFile))
          {
            startupFile = reader.ReadLine();
            if (Executable.IsExecutable(startupFile))
            {
              // Starting is chosen only when the listed file is an executable and is not this
              // program, which keeps it from relaunching itself.
              startStartupFile = Executable.NormalizePath(Application.ExecutablePath) != Executable.NormalizePath(startupFile);
            }
          }
        }
        catch (Exception e)
        {
          log.Record(e.ToString());
        }
      }
      else
      {
        log.Record("\r\nMissing startup file.");
      }

      if (debugExecutable)
      {
        startStartupFile = false;
        if (File.Exists(startupFile))
        {
          log.Record("\r\nDebug -> don't start process for " + startupFile);
        }
      }

      if (startStartupFile)
      {
        // Clearing before flushing leaves the log file with only this run's lines.
        log.ClearFile();
        log.Flush();
        Executable.Start(startupFile);
      }
      else
      {
        // The log file is cleared only when the program runs from the executable's own directory;
        // from anywhere else this run is appended.
        if (Executable.NormalizePath(Environment.CurrentDirectory) == Executable.NormalizePath(new FileInfo(Application.ExecutablePath).DirectoryName))
        {
          log.ClearFile();
        }
        log.Record("\r\nFinished startup, now running program.");
        log.Flush();
        if (null != run)
        {
          run(settings);
        }
      }

      log.Record(string.Format("\r\nTerminated : {0}, {1}\r\n", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString()));
      log.Flush();
    }
  }
}
