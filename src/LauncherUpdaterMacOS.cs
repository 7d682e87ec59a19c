/*
 * Checks a JSON version file for a newer macOS launcher and, when one exists, replaces the running
 * app bundle with it. CheckUpdates resolves the bundle path and a temporary folder, then
 * CheckLauncherUpdate compares versions. If they match it hands off to
 * GameUpdater.LaunchGameUpdater; otherwise it shows the update button and starts a download
 * coroutine that waits for startUpdate. After download the zip is extracted and made executable,
 * and a bash script is written and started to wait, swap the bundle and reopen it while this
 * process quits.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class LauncherUpdaterMacOS : MonoBehaviour
{
    /// <summary>
    /// Fetched with GetComponent in CheckUpdates, so GameUpdater must sit on the same GameObject.
    /// </summary>
    GameUpdater gameUpdaterScript;

    [Header("Launcher Update Settings")]
    public string launcherVersionUrl = "https://game-files.example/Launchers/launcher_version.json";
    /// <summary>
    /// Compared with the server value by plain string inequality, so any different string, such as
    /// "1.1" or "0.9" against "1.0", counts as an update.
    /// </summary>
    public string currentLauncherVersion = "1.0";


    [Tooltip("Chemin vers le dossier Kairos_Launcher_MacOS.app (avant Contents)")]
    string baseKairosLauncherApp;
    string tempUpdateFolder;
    string newLauncherZipPath;

    /// <summary>
    /// Set by GameUpdater.UpdateLauncherButton; DownloadAndUpdateLauncher polls it each frame
    /// before downloading.
    /// </summary>
    public bool startUpdate;

    public void CheckUpdates()
    {
        gameUpdaterScript = GetComponent<GameUpdater>();

        // Application.dataPath is the bundle's Contents folder, so going two levels up reaches the
        // folder holding the app, e.g. "/Applications/X.app/Contents" gives
        // "/Applications/Kairos_Launcher_MacOS.app".
        baseKairosLauncherApp = Path.Combine(Application.dataPath, "../../Kairos_Launcher_MacOS.app");
        baseKairosLauncherApp = Path.GetFullPath(baseKairosLauncherApp);

        tempUpdateFolder = Path.Combine(Application.persistentDataPath, "LauncherUpdate");
        
        newLauncherZipPath = Path.Combine(tempUpdateFolder, "Kairos_Launcher_Update.zip");

        if (!Directory.Exists(tempUpdateFolder))
            Directory.CreateDirectory(tempUpdateFolder);

        StartCoroutine(CheckLauncherUpdate());
    }

    IEnumerator CheckLauncherUpdate()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(launcherVersionUrl))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                gameUpdaterScript.statusText.text = "Impossible de vérifier la mise à jour du launcher";
                yield break;
            }

            // JsonUtility fills LauncherInfo by field name; keys missing from the JSON leave
            // fields null.
            LauncherInfo info = JsonUtility.FromJson<LauncherInfo>(request.downloadHandler.text);
            Debug.Log(request.downloadHandler.text);

            if (info.version != currentLauncherVersion)
            {
                gameUpdaterScript.statusText.text = "Nouvelle version du launcher disponible !";
                gameUpdaterScript.updateLauncherButton.gameObject.SetActive(true);

                // Télécharger la mise à jour
                StartCoroutine(DownloadAndUpdateLauncher(info.url_mac));
            }
            else
            {
                gameUpdaterScript.statusText.text = "Launcher à jour";
                gameUpdaterScript.LaunchGameUpdater();
            }
        }
    }

    /// <summary>
    /// On a failed download it clears startUpdate, shows the button again and starts a fresh copy
    /// of itself, which waits for the next click.
    /// </summary>
    IEnumerator DownloadAndUpdateLauncher(string url)
    {
        while (startUpdate == false)
        {
            yield return null;
        }

        gameUpdaterScript.updateLauncherButton.gameObject.SetActive(false);

        gameUpdaterScript.statusText.text = "Téléchargement du nouveau launcher...";

        Debug.Log(url);
        Debug.Log(newLauncherZipPath);
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.downloadHandler = new DownloadHandlerFile(newLauncherZipPath);
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                gameUpdaterScript.statusText.text = "Erreur téléchargement : " + request.error;
                startUpdate = false; // On permet de réessayer
                gameUpdaterScript.updateLauncherButton.gameObject.SetActive(true);
                StartCoroutine(DownloadAndUpdateLauncher(url));
                yield break;
            }
        }

        gameUpdaterScript.statusText.text = "Téléchargement terminé. Préparation de la mise à jour...";

        // 1. Dézipper la nouvelle version
        ZipFile.ExtractToDirectory(newLauncherZipPath, tempUpdateFolder, true);

        //Rendre exécutable l'application
        string launcherMacOS = Path.Combine(tempUpdateFolder, "Kairos_Launcher_MacOS.app", "Contents", "MacOS", "Kairos_Launcher");
        Debug.Log(launcherMacOS);
        gameUpdaterScript.statusText.text = launcherMacOS;
        System.Diagnostics.Process process = new System.Diagnostics.Process
        {
            StartInfo =
                           {
                               FileName = "chmod",
                               Arguments = $"+x \"{launcherMacOS}\"",
                               RedirectStandardOutput = true,
                               RedirectStandardError = true,
                               UseShellExecute = false,
                               CreateNoWindow = true
                           }
        };
        process.Start();
        process.WaitForExit();

        // 2. Lancer un script shell pour remplacer le launcher et relancer
        string updateScriptPath = Path.Combine(tempUpdateFolder, "updateLauncher.sh");
        // The script sleeps five seconds so this launcher can quit before its bundle is deleted.
        // It then moves the new bundle into place, makes its binary executable and reopens it;
        // paths are single-quoted so spaces survive.
        string scriptContent =
$@"#!/bin/bash
sleep 5
rm -rf {ShellQuote(baseKairosLauncherApp)}
mv {ShellQuote(Path.Combine(tempUpdateFolder, "Kairos_Launcher_MacOS.app"))} {ShellQuote(baseKairosLauncherApp)}
chmod +x {ShellQuote(Path.Combine(baseKairosLauncherApp, "Contents", "MacOS", "Kairos_Launcher"))}
 open {ShellQuote(baseKairosLauncherApp)}
";

        File.WriteAllText(updateScriptPath, scriptContent);
        System.Diagnostics.Process process2 = new System.Diagnostics.Process
        {
            StartInfo =
                           {
                               FileName = "chmod",
                               Arguments = $"+x \"{updateScriptPath}\"",
                               UseShellExecute = false
                           }
        };
        process2.Start();
        process2.WaitForExit();

        gameUpdaterScript.statusText.text = "Exécutable créé";


        // The script is started, then Application.Quit runs right away, and the script's sleep
        // covers that shutdown.
        System.Diagnostics.Process.Start(new ProcessStartInfo
        {
            FileName = "/bin/bash",
            Arguments = $"\"{updateScriptPath}\"",
            UseShellExecute = false
        });

        gameUpdaterScript.statusText.text = "Exécutable lancé";

        Application.Quit();
    }

    /// <summary>
    /// Wraps a value in single quotes, turning each embedded quote into '\'' so the shell reads it
    /// literally; for example it's becomes 'it'\''s'.
    /// </summary>
    static string ShellQuote(string value)
    {
        return "'" + value.Replace("'", "'\\''") + "'";
    }

    [Serializable]
    public class LauncherInfo
    {
        public string version;
        public string url_windows;
        public string url_mac;
    }

}
