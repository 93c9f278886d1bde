/*
 * Controls three Windows services and IIS, logging each action through Logging.Log. StartServices
 * and StopServices act only on services whose current state needs changing, and a failure on one
 * service is logged without stopping work on the others. RunScript launches a hidden process,
 * gathers its output and error lines into a shared StringBuilder through ScriptDataHandler, and
 * logs the whole transcript as one entry after the process exits.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;

namespace EvroFen
{
    public static class Services
    {
        public const string FilebeatName = "SAFileBeat";
        public const string MetricBeatName = "SAMetricBeat";
        public const string CloudTransportName = "SACloudTransport";
        
        /// <summary>
        /// Holds the transcript of the script RunScript is running. ScriptDataHandler appends to
        /// it, and each RunScript call replaces it at the start.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// Services start in the order MetricBeat, FileBeat, CloudTransport.
        /// ServiceController.Start returns without waiting for a service to reach Running, so the
        /// next start is issued straight away.
        /// </summary>
        public static void StartServices()
        {
            if (!Check(MetricBeatName))
            {
                Logging.Log("Starting SAMetricBeat");
                StartService(MetricBeatName);
            }

            if (!Check(FilebeatName))
            {
                Logging.Log("Starting SAFileBeat");
                StartService(FilebeatName);
            }

            if (!Check(CloudTransportName))
            {
                Logging.Log("Starting SACloudTransport");
                StartService(CloudTransportName);
            }
        }

        /// <summary>
        /// Uses the same order as StartServices. Stop returns without waiting for the service to
        /// reach Stopped.
        /// </summary>
        public static void StopServices()
        {
            if (Check(MetricBeatName))
            {
                Logging.Log("Stopping SAMetricBeat");
                StopService(MetricBeatName);
            }

            if (Check(FilebeatName))
            {
                Logging.Log("Stopping SAFileBeat");
                StopService(FilebeatName);
            }

            if (Check(CloudTransportName))
            {
                Logging.Log("Stopping SACloudTransport");
                StopService(CloudTransportName);
            }
        }

        public static void RestartIIS()
        {
            RunScript(@"C:\Windows\system32\iisreset.exe", param: null, createNoWindow: true); 
        }

        private static void RunScript(string path, string workingdir = null, string param = null, bool createNoWindow = false)
        {
            stringBuilder = new StringBuilder("Invoking script: " + path);
            // With no parameters the single-argument constructor is used, so a null or empty param
            // passes no arguments.
            var startInfo = string.IsNullOrEmpty(param) ? new ProcessStartInfo(path) : new ProcessStartInfo(path, param);
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.CreateNoWindow = createNoWindow;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // UseShellExecute must be false for the stream redirection above to work.
            startInfo.UseShellExecute = false;

            if (!string.IsNullOrEmpty(workingdir))
            {
                startInfo.WorkingDirectory = workingdir;
            }

            var p = new Process { StartInfo = startInfo };

            p.ErrorDataReceived += ScriptDataHandler;
            p.OutputDataReceived += ScriptDataHandler;
            p.Start();
            p.BeginErrorReadLine();
            p.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the asynchronous output and error
            // handlers to finish, so the transcript is complete before it is logged.
            p.WaitForExit();
            p.Close();

            stringBuilder.Append(Environment.NewLine);
            Logging.Log(stringBuilder.ToString());
            stringBuilder.Clear();
        }

        private static void ScriptDataHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Null data marks the end of a stream, and empty lines are dropped too, so only
            // non-blank lines are timestamped and kept.
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                stringBuilder.Append(Environment.NewLine + "[" + DateTime.Now.ToString() + "] " + outLine.Data);
            }
        }

        /// <summary>
        /// Returns true only for a service whose status is Running. A missing service, or any other
        /// ServiceController error, is swallowed and reported as not running, so StartServices then
        /// attempts a start and logs that start's failure.
        /// </summary>
        private static bool Check(string serviceName)
        {
            bool isRunning = false;
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    isRunning = (serviceController.Status == ServiceControllerStatus.Running);
                }
            }
            catch
            {
            }

            return isRunning;
        }

        private static void StartService(string serviceName)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Start();
                }
            }
            catch (Exception e)
            {
                Logging.Log("StartService " + serviceName + " Error: " + e.ToString());
            }
        }

        private static void StopService(string serviceName)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Stop();
                }
            }
            catch (Exception e)
            {
                Logging.Log("StopService " + serviceName + " Error: " + e.ToString());
            }
        }
    }
}
