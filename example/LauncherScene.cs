// Example: plays Unity's part for the launcher (the scene, the frame loop, the clicks) and no more.
// Run beside the stand-in servers: dotnet run --project example [-- <file server URL>]
// Words to type: launcher, jeu, jouer (the update-launcher, update-game and launch buttons).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the example scene and runs it as a console loop; the tests call Build too, so a change to
/// this wiring changes what they see.
/// </summary>
public static class LauncherScene
{
    // The scene: GameUpdater and both launcher updaters on one GameObject, the UI on others, the settings pointed at the file server
    public static GameUpdater Build(string url)
    {
        // The stub's persistentDataPath is built from companyName, so this gives
        // ~/.config/unity3d/Calsator/Kairos_Launcher on Linux, the layout the tests rebuild under
        // a temp folder.
        Application.companyName = "Calsator";
        var launcher = new GameObject("Launcher");
        var updater = launcher.AddComponent<GameUpdater>();
        updater.statusText = new GameObject("Status").AddComponent<TMP_Text>();
        updater.serverStatusField = new GameObject("ServerStatus").AddComponent<TMP_Text>();
        updater.folderStatusField = new GameObject("FolderStatus").AddComponent<TMP_Text>();
        updater.updateGameButton = new GameObject("UpdateGame").AddComponent<Button>();
        updater.updateLauncherButton = new GameObject("UpdateLauncher").AddComponent<Button>();
        updater.launchButton = new GameObject("Launch").AddComponent<Button>();
        updater.downloadSlider = new GameObject("Download").AddComponent<Slider>();
        // The slider starts hidden, and the screen line shows value/maxValue only while it is
        // active.
        updater.downloadSlider.gameObject.SetActive(false);
        updater.baseUrl = url;
        updater.serverGameFiles = url + "GameFiles/";
        updater.serverHost = new Uri(url).Host;
        // Both updaters sit on the GameUpdater's GameObject, so their GetComponent<GameUpdater>()
        // finds this updater; both get the same version file URL.
        launcher.AddComponent<LauncherUpdaterMacOS>().launcherVersionUrl = url + "Launchers/launcher_version.json";
        launcher.AddComponent<LauncherUpdaterWindows>().launcherVersionUrl = url + "Launchers/launcher_version.json";
        return updater;
    }

    static void Main(string[] args)
    {
        // The default matches the stub file server's default port 8000 on 127.0.0.1.
        GameUpdater updater = Build(args.Length > 0 ? args[0] : "http://127.0.0.1:8000/");
        var clicks = new Dictionary<string, (Button button, Action onClick)>
        {
            ["launcher"] = (updater.updateLauncherButton, updater.UpdateLauncherButton),
            ["jeu"] = (updater.updateGameButton, updater.StartUpdate),
            ["jouer"] = (updater.launchButton, updater.LaunchGame),
        };
        // Console.ReadLine blocks, so a background thread feeds typed words into a concurrent
        // queue while this thread keeps running frames; IsBackground lets the process end while
        // that thread still waits.
        var typed = new ConcurrentQueue<string>();
        bool inputOpen = true;
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) typed.Enqueue(line.Trim());
            inputOpen = false;
        }) { IsBackground = true }.Start();

        var loop = new FrameLoop(updater.gameObject);
        string screen = "";
        // The loop ends on Application.Quit, or once input is closed and the queue is empty: with
        // piped input such as "jeu" then end of file, it stops right after that click, before the
        // work it started has finished.
        while (loop.Frame() && (inputOpen || !typed.IsEmpty))
        {
            while (typed.TryDequeue(out string word))
            {
                // A word with no button, or whose button is hidden, is refused, because a hidden
                // button cannot be clicked.
                if (!clicks.TryGetValue(word, out var click) || !click.button.gameObject.activeSelf)
                {
                    Console.WriteLine($"> {word} : aucun bouton affiché à ce nom");
                    continue;
                }
                Console.WriteLine($"> clic : {word}");
                try { click.onClick(); }
                catch (Exception e) { Debug.LogError(e); } // comme Unity pour un onClick
            }
            string shown = $"{updater.statusText.text} | Dossier : {Field(updater.folderStatusField)} | Serveur : {Field(updater.serverStatusField)}"
                + $" | Boutons : {string.Join(", ", clicks.Where(c => c.Value.button.gameObject.activeSelf).Select(c => c.Key))}"
                + (updater.downloadSlider.gameObject.activeSelf ? $" | {updater.downloadSlider.value}/{updater.downloadSlider.maxValue}" : "");
            // The line is rebuilt every frame but printed only when it differs from the last
            // printed one.
            if (shown != screen) Console.WriteLine(screen = shown);
        }
    }

    /// <summary>
    /// Only exact green or red get a suffix; a field whose colour was never set gets none.
    /// </summary>
    static string Field(TMP_Text field) => field.text + (field.color == Color.green ? " (vert)" : field.color == Color.red ? " (rouge)" : "");
}
