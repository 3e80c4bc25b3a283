/*
 * Drives the game's bundle and app updates, settings, rating dialog and lives notification end to
 * end, by booting it through GameRun and working its UI through Engine path lookups and taps.
 * BootWithUpdateServer builds a temporary directory holding a versions.json and a zipped copy of
 * the shipped datas folder. It exposes that directory through the UNITY_UPDATE_SERVER environment
 * variable only while the game boots. Results are read back from PlayerPrefs, game singletons and
 * the device JSON that DDJni_Android reports. Tests that change static config or the recovery
 * clock do so only for their own run, restoring config in a finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Bundle and app updates, settings, rating and notifications.</summary>
public class UpdateTests
{
    /// <summary>
    /// Prefixes joined with child names such as "MiddleButtons/Music" to reach controls inside the
    /// settings and rating dialogs.
    /// </summary>
    const string Settings = "Canvas/Dialogs/SettingPanel(Clone)/Bg/";
    const string Rating = "Canvas/Dialogs/FeedBackPanel(Clone)/Bg/";

    /// <summary>Boots with the update server stand-in offering the given bundle versions (none: unreachable).</summary>
    static void BootWithUpdateServer(string versions, string firstPetsName = null)
    {
        // With versions null, root stays null, so the variable is set to null and the game boots
        // with no update server.
        string root = null;
        if (versions != null)
        {
            // A new GUID-named directory on each call keeps one boot from reading files left by
            // another.
            root = Path.Combine(Path.GetTempPath(), "match3-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "versions.json"), versions);
            // The archive is written as a file named "datas" with no extension, next to
            // versions.json.
            ZipFile.CreateFromDirectory(Path.Combine(GameRun.Assets, "StreamingAssets", "datas"), Path.Combine(root, "datas"));
            if (firstPetsName != null)
            {
                using ZipArchive zip = ZipFile.Open(Path.Combine(root, "datas"), ZipArchiveMode.Update);
                // The entry's whole text is read before the entry is deleted, because the new
                // PetModel.json entry is written from that copy.
                ZipArchiveEntry pets = zip.GetEntry("PetModel.json");
                string text;
                using (StreamReader reader = new StreamReader(pets.Open())) text = reader.ReadToEnd();
                pets.Delete();
                using StreamWriter writer = new StreamWriter(zip.CreateEntry("PetModel.json").Open());
                // Only quoted "Kitty" strings are renamed, so a test can tell downloaded pet data
                // from shipped data by the first pet's name.
                writer.Write(text.Replace("\"Kitty\"", "\"" + firstPetsName + "\""));
            }
        }
        Environment.SetEnvironmentVariable("UNITY_UPDATE_SERVER", root);
        try
        {
            GameRun.Boot();
        }
        finally
        {
            // Clearing the variable in finally, even when Boot throws, keeps later boots in the
            // same process from seeing this server.
            Environment.SetEnvironmentVariable("UNITY_UPDATE_SERVER", null);
        }
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
    }

    static void Toggle(string path)
    {
        // Setting isOn fires the toggle's change handlers, and Run(1f) advances the engine a
        // second so their effects show.
        Toggle toggle = Engine.FindByPath(path).GetComponent<Toggle>();
        toggle.isOn = !toggle.isOn;
        Engine.Run(1f);
    }

    /// <summary>
    /// The music source is the first looping AudioSource on the SaSFX object, and First throws if
    /// none loops.
    /// </summary>
    static AudioSource Music => SaSFX.Current.GetComponents<AudioSource>().First(a => a.loop);

    /// <summary>
    /// Fetched anew on each access, so every read shows the device state at that moment.
    /// </summary>
    static JsonObject Device => DDJni_Android.Device();

    [Fact]
    public void ANewerBundleOnTheUpdateServerIsDownloadedAndItsVersionRecordedAndReadOnTheNextStart()
    {
        // Offers datas version 2, above the version 1 that the game reports when nothing is
        // downloaded.
        BootWithUpdateServer("{\"datas\": 2}", "Whiskers");

        Assert.True(File.Exists(DG.ABMgr.DownloadPath("datas")));
        // The record is a JSON array, and entry 0 holds the datas version and the URL it came from
        // under ABServer.url.
        JsonData saved = JsonMapper.ToObject(PlayerPrefs.GetString(DG.ABVers.kABVers));
        Assert.Equal(2, (int)saved[0]["version"]);
        Assert.Equal(DG.ABServer.url + "/bundles/datas", (string)saved[0]["url"]);
        // The restart proves that the version is read back from storage and that the downloaded
        // pet data replaces the shipped data.
        GameRun.Restart();
        Assert.Equal(2u, DG.ABVers.Instance.GetVersion("datas").version);
        Assert.Equal("Whiskers", UIDatasMgr.GetInstance().GetAllPetsDatas()[0].petName);
    }

    [Fact]
    public void NothingIsDownloadedWhenNothingIsNewerOrTheServerIsUnreachable()
    {
        // Equal versions download nothing, and no version record is stored in PlayerPrefs.
        BootWithUpdateServer("{\"datas\": 1}");
        Assert.False(File.Exists(DG.ABMgr.DownloadPath("datas")));
        Assert.Equal("", PlayerPrefs.GetString(DG.ABVers.kABVers));

        BootWithUpdateServer(null);
        Assert.False(File.Exists(DG.ABMgr.DownloadPath("datas")));
        Assert.Equal(1u, DG.ABVers.Instance.GetVersion("datas").version);
    }

    [Fact]
    public void TheUpdatePanelShowsOnlyWhenTheRemoteConfigHasANewerVersion()
    {
        GameRun.Boot();
        Assert.Null(Engine.FindByPath("Canvas/UpdatePanel(Clone)"));
        // The private static sData field of SaS3 holds the remote config as JsonData and is
        // reached through reflection.
        FieldInfo config = typeof(SaS3).GetField("sData", BindingFlags.Static | BindingFlags.NonPublic);
        try
        {
            ((JsonData)config.GetValue(null))["CurrentVersion"] = "1.1.0";
            SaCheckUpdate.needCheckUpdate = true;
            GameRun.Restart();
            Assert.Equal("Update now and you will get 300 coins!", Engine.FindByPath("Canvas/UpdatePanel(Clone)/Bg/Tip").GetComponent<Text>().text);
            GameRun.Tap("Canvas/UpdatePanel(Clone)/Bg/Update");
            Assert.Contains("https://play.google.com/store/apps/details?id=com.example.funmatch", Engine.OpenedUrls);
            GameRun.Tap("Canvas/UpdatePanel(Clone)/Bg/NotNow", 2f);
            Assert.Null(Engine.FindByPath("Canvas/UpdatePanel(Clone)"));
        }
        finally
        {
            // Nulling the field in finally keeps the altered config from later tests, whether or
            // not the assertions pass.
            config.SetValue(null, null);
        }
    }

    [Fact]
    public void AfterAnAppUpdateTheUpdateBonusIsClaimed()
    {
        GameRun.Boot();
        // A stored last version of 0.9.0 makes the next start show the update-complete panel,
        // whose Claim adds 300 coins.
        PlayerPrefs.SetString("Task_2010_LastVersion", "0.9.0");
        GameRun.Restart();
        int coins = UIUserDatasMgr.GetInstance().Coins;
        GameRun.Tap("Canvas/Dialogs/UpdateCompletePanel(Clone)/Bg/Claim", 3f);
        Assert.Equal(coins + 300, UIUserDatasMgr.GetInstance().Coins);
        Assert.Null(Engine.FindByPath("Canvas/Dialogs/UpdateCompletePanel(Clone)"));
    }

    [Fact]
    public void SoundAndMusicSwitchesAreObeyedAndKeptAfterARestart()
    {
        GameRun.Boot();
        Assert.True(Music.isPlaying);
        GameRun.Tap("Canvas/TopBar/Settings");
        // Both toggles start on, so one flip each turns them off, and the checks after Restart
        // prove the off states were saved.
        Toggle(Settings + "MiddleButtons/Music");
        Toggle(Settings + "MiddleButtons/Sound");
        Assert.False(Music.isPlaying);
        Assert.False(SaSFX.IsSoundOn());

        GameRun.Restart();
        Assert.False(Music.isPlaying);
        GameRun.Tap("Canvas/TopBar/Settings");
        Assert.False(Engine.FindByPath(Settings + "MiddleButtons/Music").GetComponent<Toggle>().isOn);
        Assert.False(Engine.FindByPath(Settings + "MiddleButtons/Sound").GetComponent<Toggle>().isOn);
        Toggle(Settings + "MiddleButtons/Music");
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void RefusedNotificationsShowTheSettingsRowWhoseButtonAsksForThem()
    {
        GameRun.Boot();
        GameRun.Tap("Canvas/TopBar/Settings");
        // The row shows while notifications are refused, and tapping it asks the device, which
        // then reports them allowed.
        Assert.True(Engine.FindByPath(Settings + "Notification").activeSelf);
        GameRun.Tap(Settings + "Notification");
        Assert.True((bool)Device["allowed"]);

        GameRun.Tap(Settings + "Close", 2f);
        GameRun.Tap("Canvas/TopBar/Settings");
        // Once notifications are allowed, reopening the settings shows the row hidden.
        Assert.False(Engine.FindByPath(Settings + "Notification").activeSelf);
    }

    [Fact]
    public void FourOrFiveStarsGoToTheStoreAndFewerToFeedback()
    {
        GameRun.Boot();
        GameRun.Tap("Canvas/TopBar/Settings");
        GameRun.Tap(Settings + "ButtonLayout/RateUs");
        // Two stars close the dialog with no store call, and the settings panel stays open
        // beneath, so RateUs can be tapped again.
        Toggle(Rating + "Stars/Star2");
        GameRun.Tap(Rating + "Submit");
        Assert.Null(Engine.FindByPath("Canvas/Dialogs/FeedBackPanel(Clone)"));
        Assert.Empty(Device["storeCalls"].AsArray());

        GameRun.Tap(Settings + "ButtonLayout/RateUs");
        Toggle(Rating + "Stars/Star4");
        GameRun.Tap(Rating + "Submit");
        Assert.Equal("rate", (string)Device["storeCalls"][0]);
    }

    [Fact]
    public void LosingALifeSchedulesTheLivesFullNotificationAndAFullRefillCancelsIt()
    {
        int hearts = Level.Start(1);
        GameRun.Tap("Canvas/UIContent/Top/Setting");
        GameRun.Tap("Canvas/StopAndSettingsPanel(Clone)/Quit");
        // Quitting through the stop panel and ending the game costs one heart and schedules the
        // lives-full notification.
        GameRun.Tap("Canvas/UIContent/LoadOutPanel(Clone)/Bg/EndGame");
        Assert.Equal(hearts - 1, SaGameData.ShareInstance.Hearts);
        JsonNode full = Device["notifications"][SaPush.kLivesFullId.ToString()];
        Assert.Equal(PushInfo.PushRecover(), (string)full["text"]);
        // A delay of 1790 to 1800 allows for seconds that pass between losing the heart and
        // scheduling the notification.
        Assert.InRange((int)full["delay"], 1790, 1800);

        // Half an hour later the lives are full again.
        double later = DG.Utils.ConvertToUnixTimestamp(DateTime.Now) + 1800;
        // A recovery clock fixed 1800 seconds ahead refills the hearts on the next Run, and the
        // refill removes the scheduled notification.
        SaRecovery.Current.nowTimeStampDelegate = () => later;
        Engine.Run(2f);
        Assert.Equal(hearts, SaGameData.ShareInstance.Hearts);
        Assert.Null(Device["notifications"][SaPush.kLivesFullId.ToString()]);
    }
}
