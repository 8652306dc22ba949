using System.IO;
using Evlemex.OccupyMars.GameSettings;
using Xunit;

/// <summary>J09: a setting saved through SettingJsonLoader.SaveValue lands in setting.ini and is read back on the next start.</summary>
public class J09_SettingsKept : EngineTest
{
    [Fact]
    public void SavedSettingsAreReadBackByTheNextStart()
    {
        // The loader fixes its file when the game first touches it.
        string path = Get<string>(SettingJsonLoader.Loader, "path");
        // The path is fixed by the first test that touched the loader; that test's data folder may be gone.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Delete(path);
        try
        {
            var run = new SettingJsonLoader();
            Assert.False(run.GetValue("FOV", out string none));
            Assert.Null(none);
            run.SaveValue("FOV", "75");
            run.SaveValue("Language", "pl");
            run.SaveValue("FOV", "90");

            var nextStart = new SettingJsonLoader();
            Assert.True(nextStart.GetValue("FOV", out string fov));
            Assert.Equal("90", fov);
            Assert.True(nextStart.GetValue("Language", out string language));
            Assert.Equal("pl", language);
            // Saving one key on the next start keeps the others.
            nextStart.SaveValue("Vsync", "True");
            Assert.True(new SettingJsonLoader().GetValue("Language", out language));
            Assert.Equal("pl", language);

            // A file that is not JSON: the error is logged and no saved value is answered.
            File.WriteAllText(path, "not json");
            Assert.False(new SettingJsonLoader().GetValue("FOV", out fov));
            Assert.Contains(Log, l => l.Contains("The file may be corrupted!"));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
