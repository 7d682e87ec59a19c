/*
 * Checks on Windows whether the launcher itself is out of date. CheckUpdates looks up the
 * GameUpdater on the same GameObject and starts a coroutine that fetches the version JSON from
 * launcherVersionUrl. A failed request only sets a status message. A served version that differs
 * from currentLauncherVersion shows the update-launcher button, and an equal one hands straight
 * over to GameUpdater.LaunchGameUpdater.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class LauncherUpdaterWindows : MonoBehaviour
{
    GameUpdater gameUpdaterScript;

    [Header("Launcher Update Settings")]
    public string launcherVersionUrl = "https://game-files.example/Launchers/launcher_version.json";
    public string currentLauncherVersion = "1.0";

    public void CheckUpdates()
    {
        gameUpdaterScript = GetComponent<GameUpdater>();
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

            LauncherUpdaterMacOS.LauncherInfo info = JsonUtility.FromJson<LauncherUpdaterMacOS.LauncherInfo>(request.downloadHandler.text);
            Debug.Log(request.downloadHandler.text);

            // This is a plain string comparison, so any difference counts, an older served version
            // included: "0.9" against "1.0" shows the button just as "2.0" would.
            if (info.version != currentLauncherVersion)
            {
                // Sur Windows, le bouton poursuit vers le lanceur du jeu (GameUpdater.UpdateLauncherButton)
                gameUpdaterScript.statusText.text = "Nouvelle version du launcher disponible !";
                gameUpdaterScript.updateLauncherButton.gameObject.SetActive(true);
            }
            else
            {
                gameUpdaterScript.statusText.text = "Launcher à jour";
                gameUpdaterScript.LaunchGameUpdater();
            }
        }
    }
}
