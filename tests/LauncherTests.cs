using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // Application and the OS setting are static

public class LauncherTests
{
    static readonly string GameFiles = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/game-files"));

    // The scene as Unity holds it: the three scripts on one GameObject, the UI on others, Application's paths in a temp folder
    static (GameUpdater updater, FrameLoop loop, string root) Scene(string os, string url)
    {
        Environment.SetEnvironmentVariable("UNITY_OS_FAMILY", os);
        string root = Directory.CreateTempSubdirectory("kairos").FullName;
        Application.companyName = "Calsator";
        Application.persistentDataPath = Path.Combine(root, "unity3d", "Calsator", "Kairos_Launcher");
        Application.dataPath = Path.Combine(root, "Kairos_Launcher_MacOS.app", "Contents");
        var launcher = new GameObject("Launcher");
        var updater = launcher.AddComponent<GameUpdater>();
        updater.statusText = new GameObject().AddComponent<TMP_Text>();
        updater.serverStatusField = new GameObject().AddComponent<TMP_Text>();
        updater.folderStatusField = new GameObject().AddComponent<TMP_Text>();
        updater.updateGameButton = new GameObject().AddComponent<Button>();
        updater.updateLauncherButton = new GameObject().AddComponent<Button>();
        updater.launchButton = new GameObject().AddComponent<Button>();
        updater.downloadSlider = new GameObject().AddComponent<Slider>();
        launcher.AddComponent<LauncherUpdaterMacOS>().launcherVersionUrl = url + "Launchers/launcher_version.json";
        launcher.AddComponent<LauncherUpdaterWindows>().launcherVersionUrl = url + "Launchers/launcher_version.json";
        return (updater, new FrameLoop(launcher), root);
    }

    [Fact]
    public void WindowsLauncherCheck()
    {
        using var server = new FileServer(GameFiles);

        var (updater, loop, _) = Scene("Windows", server.Url);
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Launcher à jour"));
        Assert.True(loop.RunUntil(() => updater.folderStatusField.text != null)); // the game updater watches the servers
        Assert.False(updater.updateLauncherButton.gameObject.activeSelf);

        (updater, loop, _) = Scene("Windows", server.Url);
        updater.GetComponent<LauncherUpdaterWindows>().currentLauncherVersion = "0.9";
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Nouvelle version du launcher disponible !"));
        Assert.True(updater.updateLauncherButton.gameObject.activeSelf);
        Assert.Null(updater.folderStatusField.text);
        updater.UpdateLauncherButton();
        Assert.True(loop.RunUntil(() => updater.folderStatusField.text != null));

        (updater, loop, _) = Scene("Windows", "http://127.0.0.1:1/");
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Impossible de vérifier la mise à jour du launcher"));
    }

    [Fact]
    public void MacOSLauncherSelfUpdate()
    {
        string served = Directory.CreateTempSubdirectory("kairos-served").FullName;
        Directory.CreateDirectory(Path.Combine(served, "Launchers"));
        File.Copy(Path.Combine(GameFiles, "Launchers", "Kairos_Launcher_MacOS.zip"), Path.Combine(served, "Launchers", "new.zip"));
        using var server = new FileServer(served);
        File.WriteAllText(Path.Combine(served, "Launchers", "launcher_version.json"), $"{{\"version\": \"2.0\", \"url_mac\": \"{server.Url}Launchers/new.zip\"}}");

        var (updater, loop, _) = Scene("MacOSX", server.Url);
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Nouvelle version du launcher disponible !"));
        Assert.True(updater.updateLauncherButton.gameObject.activeSelf);
        updater.UpdateLauncherButton();
        Assert.False(loop.RunUntil(() => false)); // runs until Application.Quit
        Assert.Equal("Exécutable lancé", updater.statusText.text);

        string update = Path.Combine(Application.persistentDataPath, "LauncherUpdate");
        var launcher = Path.Combine(update, "Kairos_Launcher_MacOS.app", "Contents", "MacOS", "Kairos_Launcher");
        Assert.True(File.GetUnixFileMode(launcher).HasFlag(UnixFileMode.UserExecute));
        Assert.Contains("mv '" + Path.Combine(update, "Kairos_Launcher_MacOS.app") + "'", File.ReadAllText(Path.Combine(update, "updateLauncher.sh")));
    }
}
