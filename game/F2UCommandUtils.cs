/*
 * Runs an external program with no shell or window. Each non-empty line it writes to stdout is
 * logged as a notice, and each line on stderr as an error. When asked to wait, it allows 20
 * seconds, logs a non-zero exit code, and kills the process on timeout.
 */
using UnityEngine;
using System.Diagnostics;

public class F2UCommandUtils
{	
	public static void RunCommand(string fileName, string arguments = null, bool waitForExit = true)
	{
        using (Process p = new Process())
        {
            p.StartInfo.FileName = fileName;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.ErrorDialog = false;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.RedirectStandardOutput = true;

			// With null, Arguments keeps its default empty string.
			if(arguments != null){
	            p.StartInfo.Arguments = arguments;
			}

			p.ErrorDataReceived += new DataReceivedEventHandler(HandleProcessErrorDataReceived);
			p.OutputDataReceived += new DataReceivedEventHandler(HandleProcessOutputDataReceived);

			p.Start();

            // Make sure we read the output stream while waiting for exit.
            p.BeginErrorReadLine();
            p.BeginOutputReadLine();

			// Without waiting, the method returns right after the start and the exit code is never
			// checked.
			if(waitForExit){
				// The wait lasts 20000 ms. Meanwhile the handlers keep draining both pipes, so a
				// child that writes a lot cannot block on a full pipe buffer.
				if (p.WaitForExit(20000))
	            {
	                int exitCode = p.ExitCode;
	                if (exitCode != 0){
	                	F2ULogManager.F2ULog("Process reported error by exitCode = '" + exitCode + "', file = '" + fileName + "' arguments = '" + arguments + "'", F2ULogManager.Type.Error);
	                }
	            }
	            else
	            {
	                F2ULogManager.F2ULog("Process execution timeout, file = '" + fileName + "' arguments = '" + arguments + "'", F2ULogManager.Type.Error);
					p.Kill();
	            }
			}
        }		        
	}

	private static void HandleProcessOutputDataReceived(object sender, DataReceivedEventArgs e)
	{
		if (!string.IsNullOrEmpty(e.Data))
		{
			F2ULogManager.F2ULog("Command output = " + e.Data, F2ULogManager.Type.Notice);
		}
	}
	
	private static void HandleProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
	
	{
    	if (!string.IsNullOrEmpty(e.Data))
		{
			F2ULogManager.F2ULog("Command error = " + e.Data, F2ULogManager.Type.Error);
		}
	} 
}
