/*
 * Keeps a local copy of the game in sync with a web server and reports whether the game host
 * answers. Start detects the platform and resolves the local install folder. It then either hands
 * off to the platform's launcher updater or, on Linux, starts the polling loop directly.
 * CheckHostStatus polls the web root every three seconds; the first successful poll runs
 * CheckForUpdates, which compares SHA-256 hashes from the server manifest with hashes of local
 * files, deletes mismatches and queues missing or changed files. StartUpdate downloads that queue
 * and sets executable permissions, after which the launch button appears whenever a UDP ping to
 * the game host gets a reply.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Net;

public class GameUpdater : MonoBehaviour
{
    public TMP_Text statusText;
    public Button updateGameButton;
    public Button updateLauncherButton;
    public Button launchButton;
    public Slider downloadSlider;

    public enum OS {Unknown, MacOS, Windows, Linux};

    public TMP_Text serverStatusField;
    public TMP_Text folderStatusField;

    private bool fichiersAccessibles; //Sont-ce que le serveur contenant les fichiers du jeux est accessibles
    public volatile bool serverOnline; //Est-ce que le serveur serveur est en ligne?
    private bool updatesChecked; //Est-ce que les mises à jour ont été vérifiées?
    /// <summary>
    /// Set by CheckForUpdates when the server manifest lists files missing or different locally;
    /// SetFolderAccessOnline re-shows the update button only while this is true and no download is
    /// running or finished.
    /// </summary>
    private bool downloadRequired; //Est-ce que l'utilisateur a besoin de télécharger des fichiers
    /// <summary>
    /// True for the span of DownloadFiles and left true if a download fails, which is how
    /// StartUpdateCoroutine tells failure from success.
    /// </summary>
    private bool downloadInProgress;
    /// <summary>
    /// Set when no download is needed or after a completed update; SetServerOnline shows the launch
    /// button only when it is true.
    /// </summary>
    private bool gameReady;

    /// <summary>
    /// Used both as the address polled by CheckHostStatus and as the prefix of each file download
    /// URL.
    /// </summary>
    public string baseUrl = "https://game-files.example/"; //URL du serveur contenant les versions du jeu, les ficheirs du jeu et de leur manifest
    private string serverVersionUrl = "https://game-files.example/GameFiles/gameversion.txt";
    /// <summary>
    /// The manifest URL is this plus "manifest_&lt;OS&gt;.json", e.g. manifest_Windows.json on
    /// Windows.
    /// </summary>
    public string serverGameFiles = "https://game-files.example/GameFiles/"; //Version du manifest du jeu, ainsi que les fichiers de celui ci
    /// <summary>
    /// Target of the UDP "ping" sent by CheckServerStatus; the host counts as online only if
    /// something comes back on this port.
    /// </summary>
    public string serverHost = "game-files.example";
    public int serverPort = 7777;
    private readonly string gameName = "Kairos_Online";

    private string localGameFolderPath; //Chemin de l'installation locale du jeu 
    private string currentLocalVersion = "";
    private string currentServerVersion = "";

    private string localVersionFile; //C:/Users/.../AppData/LocalLow/Calsator/Kairos_Online

    /// <summary>
    /// Assigned only in GenerateLocalManifestCoroutine as &lt;install
    /// folder&gt;/GameFiles/Kairos_Online_&lt;OS&gt;; deletion, download, permission and launch
    /// paths are all built on it, so they rely on the local manifest having been generated first.
    /// </summary>
    [Tooltip(".../Calsator/Kairos_Online/GameFiles/Kairos_Online_OS")]
    private string gameFileKairosOnlineOS;
    private string gameNameOnServer;

    /// <summary>
    /// Both manifests map a relative path with forward slashes to a lowercase hex SHA-256, and are
    /// compared by exact string equality.
    /// </summary>
    Dictionary<string, string> serverManifest = new Dictionary<string, string>();
    Dictionary<string, string> localManifest = new Dictionary<string, string>();
    List<string> filesToUpdate = new List<string>();
    /// <summary>
    /// A set, so a path flagged on several checks is deleted once; entries are never removed from
    /// it.
    /// </summary>
    HashSet<string> filesToDelete = new HashSet<string>();

    /// <summary>
    /// A new client is created for each ping and closed two seconds later; remoteEndPoint is
    /// overwritten by EndReceive with the sender's address.
    /// </summary>
    UdpClient udpClient;
    IPEndPoint remoteEndPoint;

    OS oS;

    /// <summary>
    /// Non-null while an update runs, so StartUpdate ignores repeated clicks until
    /// StartUpdateCoroutine clears it.
    /// </summary>
    Coroutine updateCoroutine; //Coroutine en cours de téléchargement des fichiers


    /// <summary>
    /// Maps Unity's OS family onto the launcher's own enum; Unknown matches no branch in Start, so
    /// nothing else runs on such a system.
    /// </summary>
    OS DetectionOS() //On récupère l'OS pour savoir quelle version du jeu télécharger
    {
        switch (SystemInfo.operatingSystemFamily)
        {
            case OperatingSystemFamily.Windows:
                return OS.Windows;
            case OperatingSystemFamily.MacOSX:
                return OS.MacOS;
            case OperatingSystemFamily.Linux:
                return OS.Linux;
            case OperatingSystemFamily.Other:
                return OS.Unknown;
            default: return OS.Unknown;
        }

    }

    void Start()
    {
        // All buttons start hidden so that only the later checks can reveal them.
        updateGameButton.gameObject.SetActive(false);
        updateLauncherButton.gameObject.SetActive(false);
        launchButton.gameObject.SetActive(false);


        oS = DetectionOS();
        Debug.Log("1- Système détecté : " + oS.ToString());

        localGameFolderPath = GetLocalPath(); //On Met à jour le chemin local où sont les fichier du jeu du joueur
        Debug.Log("Chemin d'accès aux fichier du jeu : " + localGameFolderPath);

        // Vérification serveur + dossier

        if (oS == OS.MacOS)
        {
            // Requires the launcher updater component on the same GameObject; on macOS it checks
            // its own version first and calls LaunchGameUpdater only when it is already current.
            var launcherUpdater = GetComponent<LauncherUpdaterMacOS>();
            launcherUpdater.CheckUpdates();
        }
        if (oS == OS.Windows)
        {
            var launcherUpdater = GetComponent<LauncherUpdaterWindows>();
            launcherUpdater.CheckUpdates();
        }
        if (oS == OS.Linux)
        {
            LaunchGameUpdater(); // Pas de launcher Linux à vérifier
        }


    }

    /// <summary>
    /// On macOS this only sets startUpdate, which releases the DownloadAndUpdateLauncher coroutine
    /// waiting on it; on Windows it hides the button and starts host polling.
    /// </summary>
    public void UpdateLauncherButton()
    {
        if (oS == OS.MacOS)
        {
            var launcherMac = GetComponent<LauncherUpdaterMacOS>();
            launcherMac.startUpdate = true;
        }

        if (oS == OS.Windows)
        {
            updateLauncherButton.gameObject.SetActive(false); // Un seul suivi des serveurs
            LaunchGameUpdater();
        }
    }


    /// <summary>
    /// Each call starts a separate endless polling loop.
    /// </summary>
    public void LaunchGameUpdater()
    {
        StartCoroutine(CheckHostStatus());
    }





    /// <summary>
    /// Climbs from persistentDataPath up to the folder ending in the company name, then appends
    /// gameName and creates it if needed. For example ".../Company/App" becomes ".../Company", then
    /// ".../Company/&lt;gameName&gt;"; if the company name does not appear in the path, the path is
    /// used as it is.
    /// </summary>
    private string GetLocalPath()
    {
        string companyName = Application.companyName; //Calsator
        string persistentPath = Application.persistentDataPath; //Chemin d'accès en fonction de l'OS

        // The Contains check keeps the loop from running when the company name never occurs in the
        // path.
        if (!persistentPath.EndsWith(companyName) && persistentPath.Contains(companyName))
        {
            while (!persistentPath.EndsWith(companyName))
            {
                MonoBehaviour.print(persistentPath);
                persistentPath = Directory.GetParent(persistentPath).FullName;
            }
        }

        string targetDirectory = Path.Combine(persistentPath, gameName);

        if (!Directory.Exists(targetDirectory))
        {
            Directory.CreateDirectory(targetDirectory);
            Debug.Log("Dossier KairosOnline créé à : " + targetDirectory);
        }
        else
        {
            Debug.Log("Le dossier KairosOnline existe déjà : " + targetDirectory);
        }
        return targetDirectory;
    }





    /// <summary>
    /// Runs once per successful host check until it finishes; a failed manifest request exits
    /// before updatesChecked is set, so the next poll tries again.
    /// </summary>
    IEnumerator CheckForUpdates()
    {
        statusText.text = "Vérification des fichiers de jeu";
        string serverManifestUrl = $"{serverGameFiles}manifest_{oS.ToString()}.json";

        using (UnityWebRequest request = UnityWebRequest.Get(serverManifestUrl))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Erreur de récupération du manifeste.");
                yield break;
            }

            string json = request.downloadHandler.text;
            // The manifest is a flat JSON object of relative path to hash, read straight into a
            // dictionary.
            serverManifest = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }




        Debug.Log("Generation du manifest local");
        // Besides filling localManifest, this nested coroutine sets gameFileKairosOnlineOS, which
        // the deletion step below depends on.
        yield return GenerateLocalManifestCoroutine(result =>
        {
            localManifest = result;
        });

        filesToUpdate.Clear();


        statusText.text = "Nettoyage des fichiers inutiles";
        int total = localManifest.Count;
        downloadSlider.maxValue = total;
        downloadSlider.minValue = 0f;
        downloadSlider.value = 0;
        downloadSlider.gameObject.SetActive(true);

        Debug.Log("Boucle de contrôle");
        // First pass marks local files absent from the server or with a different hash. Example:
        // local {a.dll: h1, b.txt: h2} against server {a.dll: h1, c.bin: h3} marks b.txt for
        // deletion; one frame is yielded per file to keep the UI responsive.
        foreach (var localFile in localManifest)
        {
            downloadSlider.value++;
            if (!serverManifest.ContainsKey(localFile.Key) || serverManifest[localFile.Key] != localFile.Value)
            {
                filesToDelete.Add(localFile.Key);
            }
            yield return null; // éviter lag
        }

        int deletedFiles = 0;
        foreach (string filePath in filesToDelete)
        {
            // A changed file is deleted here and is also queued below, because localManifest still
            // holds its old hash.
            File.Delete(Path.Combine(gameFileKairosOnlineOS, filePath));
            deletedFiles++;

        }
        Debug.Log(deletedFiles + " / " + filesToDelete.Count + " fichiers détruits");

        statusText.text = "Recherche des fichiers manquants";
        total = serverManifest.Count;
        downloadSlider.maxValue = total;
        downloadSlider.minValue = 0f;
        downloadSlider.value = 0;
        downloadSlider.gameObject.SetActive(true);

        foreach (var serverFile in serverManifest)
        {
            downloadSlider.value++;
            // Second pass queues every server file that is missing locally or differs; with the
            // example above only c.bin is queued.
            if (!localManifest.ContainsKey(serverFile.Key) || localManifest[serverFile.Key] != serverFile.Value)
            {
                filesToUpdate.Add(serverFile.Key);
            }
            yield return null;
        }

        Debug.Log(filesToUpdate.Count + " fichiers à télécharger");

        downloadRequired = (filesToUpdate.Count > 0);
        downloadSlider.gameObject.SetActive(false);

        if (filesToUpdate.Count > 0)
        {
            statusText.text = $"Mettre à jour les {filesToUpdate.Count} fichiers de jeu";
            updateGameButton.gameObject.SetActive(true);
        }
        else
        {
            gameReady = true;
            statusText.text = "Aucune mise à jour nécessaire!";
            Debug.Log("Aucune mise à jour nécessaire !");
        }
        // Reached only after the server manifest was fetched, so CheckHostStatus stops rerunning
        // this check from here on.
        updatesChecked = true; // Seulement si le manifeste a été récupéré
    }



    /// <summary>
    /// Only macOS and Linux get a chmod step; Windows and Unknown pass straight through.
    /// </summary>
    IEnumerator SetExecutablePermission()
    {
        statusText.text = "Configuration des autorisations";
        // Configurer les permissions en fonction du système d'exploitation
        if (oS == OS.MacOS)
        {
            yield return SetExecutablePermissionOnMacOS();
        }
        else if (oS == OS.Linux)
        {
            yield return SetExecutablePermissionOnLinux();
        }
        statusText.text = "Configuration des autorisations terminée";

    }



    /// <summary>
    /// Hashes every file under the OS-specific game folder, creating it first so a fresh install
    /// yields an empty manifest. Keys are made relative with forward slashes so they match server
    /// keys on every platform, e.g. "...\Kairos_Online_Windows\Data\a.bin" becomes "Data/a.bin".
    /// The result is passed to onComplete rather than returned, since a coroutine cannot return a
    /// value.
    /// </summary>
    public IEnumerator GenerateLocalManifestCoroutine(System.Action<Dictionary<string, string>> onComplete)
    {
        gameFileKairosOnlineOS = Path.Combine(localGameFolderPath, "GameFiles", "Kairos_Online_" + oS.ToString());
        Debug.Log(gameFileKairosOnlineOS);

        Dictionary<string, string> manifest = new Dictionary<string, string>();

        if (!Directory.Exists(gameFileKairosOnlineOS))
        {
            Directory.CreateDirectory(gameFileKairosOnlineOS);
        }

        string[] files = Directory.GetFiles(gameFileKairosOnlineOS, "*.*", SearchOption.AllDirectories);
        int total = files.Length;

        downloadSlider.maxValue = total;
        downloadSlider.minValue = 0f;
        downloadSlider.value = 0;
        downloadSlider.gameObject.SetActive(true);


        int counter = 0;
        foreach (string filePath in files)
        {
            string relativePath = filePath.Replace(gameFileKairosOnlineOS + Path.DirectorySeparatorChar, "").Replace("\\", "/");
            manifest[relativePath] = ComputeHash(filePath);
            downloadSlider.value = ++counter;

            // Yields a frame after every tenth file, balancing hashing speed against UI freezes.
            if (counter % 10 == 0) yield return null;
        }

        downloadSlider.gameObject.SetActive(false);
        onComplete?.Invoke(manifest);
    }

    /// <summary>
    /// Returns 64 lowercase hex characters without dashes; because comparisons are exact string
    /// matches, the server manifest must use this same form.
    /// </summary>
    private string ComputeHash(string filePath)
    {
        using (var sha256 = System.Security.Cryptography.SHA256.Create())
        using (var stream = File.OpenRead(filePath))
        {
            return System.BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "").ToLower();
        }


    }



    /// <summary>
    /// Streams each file straight to disk and stops at the first failure, leaving
    /// downloadInProgress true and keeping the files already written.
    /// </summary>
    IEnumerator DownloadFiles(List<string> files)
    {
        downloadInProgress = true;
        downloadSlider.maxValue = files.Count;
        downloadSlider.value = 0;
        downloadSlider.gameObject.SetActive(true);
        foreach (string file in files)
        {
            string lastFileName = Path.GetFileName(file);
            // Example on Windows: "Data/a.bin" becomes baseUrl +
            // "GameFiles/Kairos_Online_Windows/Data/a.bin".
            string fileUrl = baseUrl + "GameFiles/" + "Kairos_Online_" + oS.ToString() + "/" + file;

            Debug.Log("Téléchargement de " + fileUrl);

            string localFilePath = Path.Combine(gameFileKairosOnlineOS, file);


            // Ensures the file's subfolder exists before the download handler writes to it.
            Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));

            Debug.Log("Fichier attendu : " + localFilePath);

            using (UnityWebRequest www = UnityWebRequest.Get(fileUrl))
            {
                www.downloadHandler = new DownloadHandlerFile(localFilePath);
                www.SendWebRequest();
                // Polls progress each frame to show a per-file percentage, while the slider counts
                // finished files.
                while (!www.isDone)
                {
                    float progress = www.downloadProgress;
                    statusText.text = $"{lastFileName} : {(int)(progress * 100)}%";
                    yield return null;
                }
                yield return www;
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("Erreur téléchargement : " + lastFileName);
                    Debug.LogError(www.error);
                    statusText.text = "Erreur téléchargement : " + lastFileName;
                    downloadSlider.gameObject.SetActive(false);
                    yield break;
                }

                Debug.Log("Mise à jour terminée : " + file);
            }
            downloadSlider.value++;

        }
        downloadSlider.gameObject.SetActive(false);
        statusText.text = "Téléchargement terminé";
        downloadInProgress = false;
    }


    /// <summary>
    /// Hides the update and launch buttons so neither can be pressed mid-download.
    /// </summary>
    public void StartUpdate()
    {
        statusText.text = "Téléchargement en cours...";
        updateGameButton.gameObject.SetActive(false);
        launchButton.gameObject.SetActive(false);

        if (updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(StartUpdateCoroutine());
        }
    }

    IEnumerator StartUpdateCoroutine()
    {
        yield return DownloadFiles(filesToUpdate);
        // Still true only if DownloadFiles exited on an error; clearing the flag and
        // updateCoroutine lets the user retry once the update button reappears.
        if (downloadInProgress) // Erreur de téléchargement : on garde le message et on permet de réessayer
        {
            downloadInProgress = false;
            updateCoroutine = null;
            yield break;
        }
        // Permissions are set only after every file downloaded, so the executable is present.
        yield return SetExecutablePermission();
        gameReady = true;
        updateCoroutine = null; // libérer la coroutine
    }

    /// <summary>
    /// Waits frame by frame, with no limit, until the Linux executable exists, then runs chmod +x
    /// on it.
    /// </summary>
    IEnumerator SetExecutablePermissionOnLinux()
    {
        string gameFolder = Path.Combine(gameFileKairosOnlineOS, "Kairos_Online_Linux");
        string gameExePath = Path.Combine(gameFolder, "Kairos_Online.x86_64");

        while (!File.Exists(gameExePath))
        {
            statusText.text = "Fichier de jeu non trouvé";
            yield return null;
        }

        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.FileName = "chmod";
        process.StartInfo.Arguments = $"+x \"{gameExePath}\"";
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;

        process.Start();
        // WaitForExit blocks the main thread until chmod ends; stderr is read only when the exit
        // code is non-zero.
        process.WaitForExit();

        if (process.ExitCode == 0)
            Debug.Log("Permissions Linux définies avec succès !");
        else
            Debug.LogError("Erreur permissions Linux : " + process.StandardError.ReadToEnd());
    }




    IEnumerator SetExecutablePermissionOnMacOS()
    {
        // Chemin de l'exécutable du jeu MacOS qui est en /Contents/MacOS
        string gameFolder = Path.Combine(gameFileKairosOnlineOS, "Kairos_Online_" + oS.ToString() + ".app");
        // Inside a macOS bundle the actual binary sits under Contents/MacOS, so that file is the
        // one made executable.
        string gameExePath = Path.Combine(gameFolder, "Contents/MacOS/Kairos_Online"); // Assurez-vous que le fichier est correctement nommé.

        MonoBehaviour.print(gameExePath);

        // Boucle pour attendre jusqu'à ce que l'exécutable soit présent
        while (!File.Exists(gameExePath))
        {
            statusText.text = "Fichier de jeu non trouvé";
            yield return null;
        }

        // Commande pour configurer les permissions
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.FileName = "chmod";  // On appelle chmod directement, sans passer par un shell
        process.StartInfo.Arguments = $"+x \"{gameExePath}\"";
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;

        // Démarrer le processus
        process.Start();
        process.WaitForExit();

        // Vérifier si la commande a réussi
        if (process.ExitCode == 0)
        {
            Debug.Log("Permissions définies avec succès !");
        }
        else
        {
            Debug.LogError("Erreur lors de la modification des permissions : " + process.StandardError.ReadToEnd());
        }

    }

    /// <summary>
    /// Starts the platform's game and quits the launcher; it depends on gameFileKairosOnlineOS set
    /// during the update check. On Windows a missing executable returns early without quitting.
    /// </summary>
    public void LaunchGame()
    {
        statusText.text = "Lancement du jeu...";
        string targetPath = Path.Combine(gameFileKairosOnlineOS, "Kairos_Online_" + oS.ToString());
        if (oS == OS.MacOS)
        {
            // An .app bundle is a folder, so it is opened through the system "open" command rather
            // than executed directly.
            System.Diagnostics.Process.Start("open", $"\"{targetPath}.app\"");
        }
        else if (oS == OS.Windows)
        {
            string exePath = Path.Combine(targetPath, "Kairos_Online.exe");
            if (!File.Exists(exePath))
            {
                statusText.text = "Fichier introuvable : " + exePath;
                return;
            }
            statusText.text = exePath;

            System.Diagnostics.Process.Start(exePath);
        }
        else if (oS == OS.Linux)
        {
            // The working directory is set to the game folder so the game can find its files
            // relative to itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = Path.Combine(targetPath, "Kairos_Online.x86_64"),
                WorkingDirectory = targetPath,
                UseShellExecute = false
            });
        }

        Application.Quit();
    }




    /// <summary>
    /// Endless status loop: the web check drives the file-server indicator and the one-time update
    /// check, and the UDP ping drives the game-server indicator. Each cycle waits about two seconds
    /// for the ping plus three seconds of pause.
    /// </summary>
    IEnumerator CheckHostStatus()
    {
        SetFolderAccessOffline();
        SetServerOffline();
        string url = baseUrl;
        while (true)
        {
            // Cleared first so that a ping with no reply, or a skipped ping, leaves the server
            // shown as offline.
            serverOnline = false; // Réinitialisé avant chaque vérification
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    SetFolderAccessOnline();
                    if (!updatesChecked)
                    {
                        yield return CheckForUpdates();
                    }
                    yield return CheckServerStatus();
                }
                else
                {
                    SetFolderAccessOffline();
                    SetServerOffline();
                }
            }
            if (serverOnline)
            {
                SetServerOnline();
            }
            else
            {
                SetServerOffline();
            }
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// Sends "ping" over UDP, gives OnReceive two seconds to get a reply, then closes the client;
    /// closing ends any pending receive, so OnReceive then catches an exception.
    /// </summary>
    IEnumerator CheckServerStatus()
    {
        udpClient = new UdpClient();
        udpClient.Connect(serverHost, serverPort); // set target server

        byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes("ping");
        udpClient.Send(sendBytes, sendBytes.Length);

        remoteEndPoint = new IPEndPoint(IPAddress.Any, serverPort);

        // Attendre une réponse (timeout implicite selon OS)
        udpClient.BeginReceive(OnReceive, udpClient); // async receive
        yield return new WaitForSeconds(2);
        udpClient.Close();
    }

    /// <summary>
    /// Runs on a background thread, so it only sets the volatile flag, and CheckHostStatus updates
    /// the UI afterwards on the main thread. Any reply counts, whatever its contents.
    /// </summary>
    void OnReceive(System.IAsyncResult result)
    {
        try
        {
            ((UdpClient)result.AsyncState).EndReceive(result, ref remoteEndPoint);

            serverOnline = true;

        }
        catch (System.Exception)
        {
            serverOnline = false; // Fermé sans réponse ou erreur : le serveur n'a pas répondu
        }
    }


    void SetFolderAccessOnline()
    {
        folderStatusField.text = "En ligne";
        folderStatusField.color = Color.green;
        // Re-shows the update button only when an update is needed and neither running nor
        // finished, so polling never brings it back during a download.
        if (!downloadInProgress && !gameReady && downloadRequired)
        {
            updateGameButton.gameObject.SetActive(true);
        }
    }

    void SetFolderAccessOffline()
    {
        folderStatusField.text = "Hors ligne";
        folderStatusField.color = Color.red;
        updateGameButton.gameObject.SetActive(false);
    }

    void SetServerOnline()
    {
        serverStatusField.text = "En ligne";
        serverStatusField.color = Color.green;
        if (gameReady)
        {
            launchButton.gameObject.SetActive(true);
        }
    }

    void SetServerOffline()
    {
        serverStatusField.text = "Hors ligne";
        serverStatusField.color = Color.red;
        // Hidden whenever the game server does not answer, so the game can only be launched while
        // it is reachable.
        launchButton.gameObject.SetActive(false);
    }


}
