using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// Brings the profile the server keeps onto the device: without a local profile it is taken as it is;
/// when both differ (after a sign-in) the player chooses (UIProfileSyncWindow). A taken profile becomes the profile replacement and the game reloads.
public class PlayerProfileSyncManager : BaseManager
{
    private const string REPLACEMENT_FILE_NAME = "restoredGameData.json";

    private LoadProfileCommand m_LoadedCommand;

    public static PlayerProfileSyncManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<PlayerProfileSyncManager>() : null; }
    }

    public bool Syncing { get; private set; }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        FacebookManager.Instance.OnlineChangeEvent += online =>
        {
            if (online)
                StartSyncing(false);
        };
    }

    /// Asks the server for the player's profile; during loading (no local profile) a found one is taken at once.
    public void StartSyncing(bool loading)
    {
        if (Syncing)
            return;

        Syncing = true;
        var profileManager = PlayerProfileManager.Instance;
        var command = new LoadProfileCommand(profileManager != null ? profileManager.UserId : null);
        command.Data = loading;
        command.Completed += OnLoadProfileCommandCompleted;
        ServerCommandTransport.Instance.EnqueueCommand(command);
    }

    private void OnLoadProfileCommandCompleted(ServerCommand sender)
    {
        var command = (LoadProfileCommand) sender;
        Syncing = false;
        if (command.Profile == null)
            return;

        m_LoadedCommand = command;
        if ((bool) command.Data)
        {
            WriteReplacement(command.Profile);
            return;
        }

        var profileManager = PlayerProfileManager.Instance;
        bool same = command.Metadata.UserId == profileManager.UserId && command.Metadata.Experience == profileManager.Experience;
        if (!same)
            WindowsManager.Instance.EnqueueWindow("UIProfileSyncWindow", new UIProfileSyncWindow.ContextData { m_ServerProfile = command.Metadata });
    }

    /// Takes the server's profile of that user and reloads the game with it.
    public void SyncServer(string userId, bool loading)
    {
        if (m_LoadedCommand == null || m_LoadedCommand.Metadata.UserId != userId)
            return;

        WriteReplacement(m_LoadedCommand.Profile);
        m_LoadedCommand = null;
        if (!loading)
            GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
    }

    /// Keeps the device's profile: the server gets it.
    public void SyncLocal()
    {
        m_LoadedCommand = null;
        if (GameManager.Instance.StorageController != null)
            GameManager.Instance.StorageController.SendProfileToServer(true);
    }

    private static void WriteReplacement(Dictionary<string, object> profile)
    {
        new JSONStorage().Store(Path.Combine(Application.persistentDataPath, REPLACEMENT_FILE_NAME), profile);
    }
}
