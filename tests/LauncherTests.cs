/*
 * Drives the example scene end to end against the stub FileServer and GameServer, running
 * FrameLoop frames until a field or button reaches the expected state. Scene picks the OS branch
 * through UNITY_OS_FAMILY and moves Application's paths into a fresh temp folder, so every
 * platform's branch runs on one machine. Some tests serve a temp folder that they fill as they go,
 * to show an error and then its recovery.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // Application and the OS setting are static

public class LauncherTests
{
    /// <summary>
    /// This assumes the test output sits at tests/bin/&lt;configuration&gt;/&lt;framework&gt;/, so
    /// four levels up is the repository root.
    /// </summary>
    static readonly string GameFiles = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/game-files"));

    // The example's scene, with Application's paths in a temp folder (root)
    static (GameUpdater updater, FrameLoop loop, string root) Scene(string os, string url, string root = null)
    {
        // The stub reads this variable on every SystemInfo call, and the variable stays set for
        // later tests, so every scene sets it again.
        Environment.SetEnvironmentVariable("UNITY_OS_FAMILY", os);
        root ??= Directory.CreateTempSubdirectory("kairos").FullName;
        // This mirrors the stub's Linux layout under root; LocalGame expects the game in a
        // Kairos_Online folder beside this one.
        Application.persistentDataPath = Path.Combine(root, "unity3d", "Calsator", "Kairos_Launcher");
        // The path is always a macOS bundle, so on MacOSX the launcher's own bundle is
        // root/Kairos_Launcher_MacOS.app, which the update-script assert checks.
        Application.dataPath = Path.Combine(root, "Kairos_Launcher_MacOS.app", "Contents");
        GameUpdater updater = LauncherScene.Build(url);
        // A new FrameLoop clears Application.quitCalled, so a Quit from an earlier scene does not
        // end this one at its first frame.
        return (updater, new FrameLoop(updater.gameObject), root);
    }

    /// <summary>
    /// For example, root /tmp/k and os Linux give
    /// /tmp/k/unity3d/Calsator/Kairos_Online/GameFiles/Kairos_Online_Linux; the macOS test passes
    /// MacOS, not MacOSX.
    /// </summary>
    static string LocalGame(string root, string os) => Path.Combine(root, "unity3d", "Calsator", "Kairos_Online", "GameFiles", "Kairos_Online_" + os);

    // The game stand-in writes started.log beside itself
    static bool GameStarted(string folder) => SpinWait.SpinUntil(() => File.Exists(Path.Combine(folder, "started.log")), 5000);

    [Fact]
    public void WindowsLauncherCheck()
    {
        using var server = new FileServer(GameFiles);

        var (updater, loop, _) = Scene("Windows", server.Url); // same version: UpdateAndLaunchOnWindowsAndMacOS
        // This is set before any frame runs, so the served version is compared with 0.9.
        updater.GetComponent<LauncherUpdaterWindows>().currentLauncherVersion = "0.9";
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Nouvelle version du launcher disponible !"));
        Assert.True(updater.updateLauncherButton.gameObject.activeSelf);
        // The game folder is not checked while the launcher update waits for its click.
        Assert.Null(updater.folderStatusField.text);
        updater.UpdateLauncherButton();
        Assert.False(updater.updateLauncherButton.gameObject.activeSelf); // a second click would start a second watch
        // On Windows the click goes on to the game updater, whose folder check then reports the
        // file server online.
        Assert.True(loop.RunUntil(() => updater.folderStatusField.text == "En ligne"));

        (updater, loop, _) = Scene("Windows", "http://127.0.0.1:1/");
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Impossible de vérifier la mise à jour du launcher"));
    }

    [Fact]
    public void MacOSLauncherSelfUpdate()
    {
        // The test uses a folder of its own, so the version file can name a zip that is not served
        // yet.
        string served = Directory.CreateTempSubdirectory("kairos-served").FullName;
        Directory.CreateDirectory(Path.Combine(served, "Launchers"));
        using var server = new FileServer(served);
        File.WriteAllText(Path.Combine(served, "Launchers", "launcher_version.json"), $"{{\"version\": \"2.0\", \"url_mac\": \"{server.Url}Launchers/new.zip\"}}");

        var (updater, loop, root) = Scene("MacOSX", server.Url);
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Nouvelle version du launcher disponible !"));
        Assert.True(updater.updateLauncherButton.gameObject.activeSelf);
        updater.UpdateLauncherButton();
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Erreur téléchargement : HTTP/1.1 404 Not Found"));
        Assert.True(updater.updateLauncherButton.gameObject.activeSelf); // retry once the zip is served
        File.Copy(Path.Combine(GameFiles, "Launchers", "Kairos_Launcher_MacOS.zip"), Path.Combine(served, "Launchers", "new.zip"));
        updater.UpdateLauncherButton();
        // The condition never holds, so frames run until Application.Quit or 20 seconds; the
        // status on the next line shows the launch went through.
        Assert.False(loop.RunUntil(() => false)); // runs until Application.Quit
        Assert.Equal("Exécutable lancé", updater.statusText.text);

        string update = Path.Combine(Application.persistentDataPath, "LauncherUpdate");
        var launcher = Path.Combine(update, "Kairos_Launcher_MacOS.app", "Contents", "MacOS", "Kairos_Launcher");
        // The executable bit must survive unpacking, or the new launcher could not be run.
        Assert.True(File.GetUnixFileMode(launcher).HasFlag(UnixFileMode.UserExecute));
        // The script moves the unpacked bundle over the one under root, the dataPath that Scene
        // set.
        Assert.Contains($"mv '{update}/Kairos_Launcher_MacOS.app' '{root}/Kairos_Launcher_MacOS.app'", File.ReadAllText(Path.Combine(update, "updateLauncher.sh")));
    }

    [Fact]
    public void LinuxUpdateAndLaunchFromStart()
    {
        using var server = new FileServer(GameFiles);
        using var gameServer = new GameServer();
        string root = Directory.CreateTempSubdirectory("kairos").FullName;
        string local = LocalGame(root, "Linux"), served = Path.Combine(GameFiles, "GameFiles", "Kairos_Online_Linux");
        // data.txt is copied unchanged and stale.txt is not served, so the first check should
        // count one file to fetch and delete stale.txt.
        const string data = "Kairos_Online_Linux/Kairos_Online_Data/data.txt", exe = "Kairos_Online_Linux/Kairos_Online.x86_64";
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(local, data)));
        File.Copy(Path.Combine(served, data), Path.Combine(local, data));
        File.WriteAllText(Path.Combine(local, "stale.txt"), "old");

        var (updater, loop, _) = Scene("Linux", server.Url, root);
        updater.serverPort = gameServer.Port;
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Mettre à jour les 1 fichiers de jeu"));
        Assert.False(File.Exists(Path.Combine(local, "stale.txt")));
        Assert.True(File.Exists(Path.Combine(local, data)));
        Assert.True(updater.updateGameButton.gameObject.activeSelf);

        updater.StartUpdate();
        Assert.True(loop.RunUntil(() => updater.launchButton.gameObject.activeSelf));
        Assert.Equal(File.ReadAllBytes(Path.Combine(served, exe)), File.ReadAllBytes(Path.Combine(local, exe)));
        Assert.True(File.GetUnixFileMode(Path.Combine(local, exe)).HasFlag(UnixFileMode.UserExecute));
        Assert.Equal(("En ligne", Color.green), (updater.serverStatusField.text, updater.serverStatusField.color));
        updater.LaunchGame();
        Assert.True(Application.quitCalled);
        Assert.True(GameStarted(Path.Combine(local, "Kairos_Online_Linux")));

        // Tout est à jour, mais le serveur de jeu reçoit le ping sans répondre
        using var silent = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
        (updater, loop, _) = Scene("Linux", server.Url, root);
        updater.serverPort = ((System.Net.IPEndPoint)silent.Client.LocalEndPoint).Port;
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Aucune mise à jour nécessaire!"));
        // Three seconds of frames give the unanswered ping time to be given up on.
        loop.RunUntil(() => false, 3);
        Assert.False(updater.serverOnline);
        Assert.Equal(("Hors ligne", Color.red), (updater.serverStatusField.text, updater.serverStatusField.color));
        Assert.False(updater.launchButton.gameObject.activeSelf);

        // Le serveur de jeu répond, puis le serveur de fichiers tombe
        updater.serverPort = gameServer.Port;
        Assert.True(loop.RunUntil(() => updater.launchButton.gameObject.activeSelf));
        // Closing the listener makes the next request fail, and the test expects the folder field,
        // the server field and the launch button to go down together.
        server.Dispose();
        Assert.True(loop.RunUntil(() => updater.folderStatusField.text == "Hors ligne"));
        Assert.Equal("Hors ligne", updater.serverStatusField.text);
        Assert.False(updater.launchButton.gameObject.activeSelf);
    }

    [Fact]
    public void FileServerErrors()
    {
        // Nothing listens on port 1, so after a second of frames both fields read offline and no
        // update is offered.
        var (updater, loop, _) = Scene("Linux", "http://127.0.0.1:1/");
        loop.RunUntil(() => false, 1);
        Assert.Equal(("Hors ligne", Color.red), (updater.folderStatusField.text, updater.folderStatusField.color));
        Assert.Equal("Hors ligne", updater.serverStatusField.text);
        Assert.False(updater.updateGameButton.gameObject.activeSelf);

        string served = Directory.CreateTempSubdirectory("kairos-served").FullName;
        using var server = new FileServer(served);
        var errors = new StringWriter();
        TextWriter stderr = Console.Error;
        // The manifest failure is only logged, and the stub's Debug.LogError writes to
        // Console.Error, so the error is captured there.
        Console.SetError(errors);
        (updater, loop, _) = Scene("Linux", server.Url);
        Assert.True(loop.RunUntil(() => errors.ToString().Contains("Erreur de récupération du manifeste.")));
        Console.SetError(stderr);

        // Le manifeste arrive au tour suivant ; le jeu manque d'abord, puis on réessaie
        string exe = Path.Combine(served, "GameFiles", "Kairos_Online_Linux", "Kairos_Online_Linux", "Kairos_Online.x86_64");
        Directory.CreateDirectory(Path.GetDirectoryName(exe));
        // There is no local copy, so the one listed file needs updating; the exe itself is written
        // only after the first download has failed.
        File.WriteAllText(Path.Combine(served, "GameFiles", "manifest_Linux.json"), "{\"Kairos_Online_Linux/Kairos_Online.x86_64\": \"00\"}");
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Mettre à jour les 1 fichiers de jeu"));
        updater.StartUpdate();
        loop.RunUntil(() => false, 1);
        Assert.Equal("Erreur téléchargement : Kairos_Online.x86_64", updater.statusText.text);
        File.WriteAllText(exe, "");
        // After the failure the update button is expected back, and a second click fetches the
        // now-served empty exe.
        Assert.True(loop.RunUntil(() => updater.updateGameButton.gameObject.activeSelf));
        updater.StartUpdate();
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Configuration des autorisations terminée"));
    }

    [Fact]
    public void UpdateAndLaunchOnWindowsAndMacOS()
    {
        using var server = new FileServer(GameFiles);
        var (updater, loop, root) = Scene("Windows", server.Url);
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Mettre à jour les 2 fichiers de jeu"));
        string game = Path.Combine(LocalGame(root, "Windows"), "Kairos_Online_Windows"), exe = Path.Combine(game, "Kairos_Online.exe");
        // Launching before the update only reports the missing exe and does not quit.
        updater.LaunchGame();
        Assert.Equal("Fichier introuvable : " + exe, updater.statusText.text);
        Assert.False(Application.quitCalled);
        updater.StartUpdate();
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Configuration des autorisations terminée"));
        File.SetUnixFileMode(exe, File.GetUnixFileMode(exe) | UnixFileMode.UserExecute); // Windows n'en a pas besoin, Linux si
        updater.LaunchGame();
        Assert.True(Application.quitCalled);
        Assert.True(GameStarted(game));

        // This puts the stub macos folder first on PATH, so its open command runs instead of any
        // system one; the change lasts for the rest of the process.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(GameFiles, "../macos") + ":" + Environment.GetEnvironmentVariable("PATH")); // open
        (updater, loop, root) = Scene("MacOSX", server.Url);
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Mettre à jour les 2 fichiers de jeu"));
        updater.StartUpdate();
        Assert.True(loop.RunUntil(() => updater.statusText.text == "Configuration des autorisations terminée"));
        updater.LaunchGame();
        Assert.True(GameStarted(Path.Combine(LocalGame(root, "MacOS"), "Kairos_Online_MacOS.app", "Contents", "MacOS")));
    }
}
