/*
 * Runs a batch script as a hidden child process, keeps it in one field, and later stops it
 * together with matching python processes. StartComfyUI is a coroutine: it starts the process,
 * collects stdout and stderr into builders through async events, and checks whether the process
 * has exited after one second and again after five more. If it has exited, the field is cleared.
 * StopComfyUI kills the tracked process, then the python processes, and disposes the handle.
 * IsComfyUIRunning reads the same field.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;

public class ComfyUIManager : MonoBehaviour
{
    private Process comfyProcess;
    public IEnumerator StartComfyUI()
    {
        // A call while a live process is tracked does nothing, while an exited process is replaced
        // by a fresh one.
        if (comfyProcess == null || comfyProcess.HasExited)
        {
            comfyProcess = new Process();
            comfyProcess.StartInfo.FileName = "C:\\AI_Engine\\run.bat";
            comfyProcess.StartInfo.WorkingDirectory = "C:\\AI_Engine";
            // Redirecting output requires UseShellExecute to be false.
            comfyProcess.StartInfo.UseShellExecute = false;
            comfyProcess.StartInfo.RedirectStandardOutput = true;
            comfyProcess.StartInfo.RedirectStandardError = true;
            comfyProcess.StartInfo.CreateNoWindow = true;
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            System.Text.StringBuilder error = new System.Text.StringBuilder();

            // Handlers run on other threads, and a null Data marks the end of the stream, so it is
            // skipped.
            comfyProcess.OutputDataReceived += (sender, args) => { if (args.Data != null) output.AppendLine(args.Data); };
            comfyProcess.ErrorDataReceived += (sender, args) => { if (args.Data != null) error.AppendLine(args.Data); };

            comfyProcess.Start();
            // The handlers must be attached before these calls, and the calls must follow Start,
            // or no output is collected.
            comfyProcess.BeginOutputReadLine();
            comfyProcess.BeginErrorReadLine();

            // Attendre que le processus démarre
            yield return new WaitForSeconds(1f);
            if (comfyProcess.HasExited)
            {
                UnityEngine.Debug.LogError($"Erreur : ComfyUI n’a pas démarré correctement. Sortie : {output} Erreur : {error}");
                // Clearing the field lets a later call start the process again.
                comfyProcess = null;
                yield break;
            }

            // Attendre un peu plus pour confirmer l’exécution
            yield return new WaitForSeconds(5f); // Délai supplémentaire
            if (!comfyProcess.HasExited)
            {
                UnityEngine.Debug.Log($"ComfyUI démarré via run.bat. Sortie : {output}");
            }
            else
            {
                UnityEngine.Debug.LogError($"Erreur tardive : ComfyUI s’est arrêté après démarrage. Sortie : {output} Erreur : {error}");
                comfyProcess = null;
            }
        }
    }

    public void StopComfyUI()
    {
        if (comfyProcess != null && !comfyProcess.HasExited)
        {
            try
            {
                // Kill ends only this process, not the processes it started, which is why python
                // processes are searched for afterwards.
                comfyProcess.Kill();
                comfyProcess.WaitForExit(2000);
                UnityEngine.Debug.Log("Processus principal (cmd.exe) de ComfyUI arrêté.");
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError($"Erreur lors de l’arrêt du processus principal : {ex.Message}");
            }

            // Optionnel : surveiller et arrêter les processus enfants
            KillChildProcesses("python");
            comfyProcess.Dispose();
            comfyProcess = null;
        }
    }

    private void KillChildProcesses(string processName)
    {
        foreach (Process proc in Process.GetProcessesByName(processName))
        {
            try
            {
                // Reading MainModule can throw for processes it cannot access, and the catch logs
                // that and moves on to the next process.
                if (!proc.HasExited && proc.MainModule.FileName.Contains("python_standalone"))
                {
                    proc.Kill();
                    proc.WaitForExit(1000);
                    UnityEngine.Debug.Log($"Processus enfant {processName} (standalone) arrêté (PID: {proc.Id}).");
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError($"Erreur lors de l’arrêt de {processName} : {ex.Message}");
            }
        }
    }

    public bool IsComfyUIRunning()
    {
        // Stays true until the process exits or StopComfyUI clears the field.
        return comfyProcess != null && !comfyProcess.HasExited;
    }
}
