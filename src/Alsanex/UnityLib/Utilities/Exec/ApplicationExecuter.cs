/*
 * Starts an external process from Unity without waiting for it, hidden unless showWindow is set.
 * When isRelative is set, the working directory is resolved against the folder two levels above
 * Application.dataPath. With printDebug on, the path and the command are logged, and the process's
 * stdout and stderr lines are forwarded to the Unity console as they arrive. Any exception during
 * setup or start is logged as an error instead of being thrown to the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using UnityEngine;

namespace Alsanex.UnityLib.Utilities.Exec {
    public static class ApplicationExecuter {

        public static void Run(string cmd,string path,bool showWindow=false,bool isRelative=true,bool printDebug=false) {
            try {
                Process p=new Process();
                
                if(!showWindow) {
                    p.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;
                    p.StartInfo.CreateNoWindow=true;
                }
                
                // UseShellExecute must be false for stream redirection and for CreateNoWindow to
                // take effect.
                p.StartInfo.UseShellExecute=false;
                p.StartInfo.FileName=cmd;
                p.StartInfo.RedirectStandardOutput=printDebug;
                p.StartInfo.RedirectStandardError=printDebug;
                p.StartInfo.RedirectStandardInput=true;
                p.EnableRaisingEvents=true;

                var theRoot="";

                if(isRelative) {
                    // Example: a dataPath of /a/b/Game_Data gives /a/b after the first GetParent
                    // and /a after the second.
                    theRoot=Directory.GetParent(Directory.GetParent(Application.dataPath).ToString()).ToString();
                }

                if (printDebug) {
                    UnityEngine.Debug.Log("path: "+theRoot+"/"+path);
                    UnityEngine.Debug.Log("cmd: "+cmd);
                    p.OutputDataReceived+=new DataReceivedEventHandler(OutputHandler);
                    p.ErrorDataReceived+=new DataReceivedEventHandler(OutputHandler);
                }

                // With isRelative false the root is empty, so the directory becomes "/" followed
                // by path.
                p.StartInfo.WorkingDirectory = theRoot+"/"+path;
                
                p.Start();

                // Asynchronous reading must start after Start; the handlers attached earlier then
                // receive each line.
                if (printDebug) {
                    // Read the standard output and error of the started process asynchronously.
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                }

            } catch(Exception ex) {
                UnityEngine.Debug.LogError(ex);
            }
        }

        private static void OutputHandler(object sendingProcess,DataReceivedEventArgs outLine)
        {
            // Data is null when a stream closes.
            if(outLine.Data==null) return;
            UnityEngine.Debug.Log(outLine.Data.ToString());
        }
    }
}
