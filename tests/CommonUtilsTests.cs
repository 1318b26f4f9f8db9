/*
 * Tests the shared utility layer on its own: the scene singleton, the obscenity filter, AES and
 * pass-through string encryption, the cache file managers, JSON loading from resources, typed
 * preferences backed by PlayerPrefs, how saved times and sheet numbers behave under different
 * cultures, and the CSV and spreadsheet readers. xUnit creates a new instance of the class for
 * every test, so the constructor's engine reset runs before each test. Each test then builds what
 * it needs and checks it directly, with no shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Common.Utils;
using Common.Utils.Censure;
using Common.Utils.Encryption;
using GSImporter;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class CommonUtilsTests
{
    public CommonUtilsTests()
    {
        // Several tests reuse the same PlayerPrefs keys, such as "t" and "i", and some first check
        // that unset keys return defaults, so each test needs this fresh host.
        EngineHost.Reset();
    }

    /// <summary>
    /// Overrides both key getters with fixed ASCII bytes so the abstract service can be created
    /// with no other setup.
    /// </summary>
    private class TestAesService : AESEncryptionService
    {
        public override byte[] GetPublicKey() => Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
        protected override byte[] GetPrivateKey() => Encoding.ASCII.GetBytes("fedcba9876543210fedcba");
    }

    /// <summary>
    /// An empty subclass that closes the generic singleton base over a concrete type. Because
    /// statics belong to each closed generic type, this gives the test its own Instance.
    /// </summary>
    private class TestSceneController : SceneController<TestSceneController>
    {
    }

    [Fact]
    public void ASecondSceneControllerDestroysItselfAndLeavesTheFirstReachable()
    {
        var first = new GameObject("First").AddComponent<TestSceneController>();
        var second = new GameObject("Second").AddComponent<TestSceneController>();
        // Runs a frame before checking, because Unity applies Destroy only at the end of a frame.
        EngineHost.RunFrame();
        // Unity's overloaded == treats a destroyed object as null, while the C# reference itself
        // is still set, so Assert.Null would not see the destruction.
        Assert.True(second == null);
        Assert.Same(first, TestSceneController.Instance);
    }

    [Fact]
    public void CensorFindsDictionaryWordsAndSpacedSpellingsAndPassesCleanText()
    {
        Assert.True(Censor.ContainsObsceneLanguage("fuck you"));
        // Upper case and letters separated by spaces must still match.
        Assert.True(Censor.ContainsObsceneLanguage("F U C K"));
        Assert.True(Censor.ContainsObsceneLanguage("you are a fuck"));
        // Ordinary words must pass the filter.
        Assert.False(Censor.ContainsObsceneLanguage("hello helicopter"));
    }

    [Fact]
    public void AesEncryptsAndDecryptsBackAndRejectsWrongCipherText()
    {
        var service = new TestAesService();
        var cipher = service.EncryptString("secret text");
        Assert.NotEqual("secret text", cipher);
        Assert.Equal("secret text", service.DecryptString(cipher));
        // Text that is not a valid cipher gives an empty string rather than an exception.
        Assert.Equal(string.Empty, service.DecryptString("not a cipher!"));
        // The pass-through service must round-trip text the same way.
        Assert.Equal("plain", new NoEncryptionService().DecryptString(new NoEncryptionService().EncryptString("plain")));
    }

    [Fact]
    public void FileManagerSavesLoadsReportsAndDeletesCacheFiles()
    {
        FileManager.Save("Tests/data.json", new Dictionary<string, int> { { "a", 1 } });
        Assert.True(FileManager.IsFileExists("Tests/data.json"));
        Assert.Equal(1, FileManager.Load<Dictionary<string, int>>("Tests/data.json")["a"]);

        FileManager.SaveBytes("Tests/bytes.bin", new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, FileManager.LoadBytes("Tests/bytes.bin"));

        FileManager.DeleteFile("Tests/data.json");
        Assert.False(FileManager.IsFileExists("Tests/data.json"));
        // Loading a deleted file returns null instead of throwing.
        Assert.Null(FileManager.Load("Tests/data.json"));

        // The obsolete manager is checked too, with a path that has no extension.
        Common.Obsolete.FileManager.SaveJson("Tests/old", "{}");
        Common.Obsolete.FileManager.DeleteFile("Tests/old");
        Assert.False(Common.Obsolete.FileManager.IsFileExists("Tests/old"));
    }

    [Fact]
    public void FileManagerLoadsJsonFromResourcesWithAndWithoutExtension()
    {
        var withoutExtension = FileManager.LoadFromResources<object>("Configs/PopupsConfig");
        var withExtension = FileManager.LoadFromResources<object>("Configs/PopupsConfig.json");
        Assert.NotNull(withoutExtension);
        // Both results are object-typed and have no value equality, so they are compared by
        // serializing them again.
        Assert.Equal(JsonConvert.SerializeObject(withoutExtension), JsonConvert.SerializeObject(withExtension));
        // A resource that does not exist gives null.
        Assert.Null(FileManager.LoadFromResources<object>("Configs/NoSuchConfig"));
    }

    [Fact]
    public void SerializedPrefsStoreValuesAndGiveDefaultsWhenUnset()
    {
        var time = new DateTime(2024, 5, 6, 14, 30, 15);
        // These reads come before any write, so each returns the default given to its constructor.
        Assert.True(new SerializedPrefsBool("b", true).Value);
        Assert.Equal(7, new SerializedPrefsInt("i", 7).Value);
        Assert.Equal(time, new SerializedPrefsTime("t", time).Value);

        // Every write goes through a new wrapper instance, so the later reads prove the value was
        // persisted and not just held in the object.
        new SerializedPrefsBool("b", true).Value = false;
        new SerializedPrefsInt("i", 7).Value = 42;
        new SerializedPrefsFloat("f", 0f).Value = 1.5f;
        new SerializedPrefsString("s", "").Value = "text";
        new SerializedPrefsTime("t", DateTime.MinValue).Value = time;

        Assert.False(new SerializedPrefsBool("b", true).Value);
        // The int wrapper stores under its plain key, so PlayerPrefs can read the value directly.
        Assert.Equal(42, PlayerPrefs.GetInt("i"));
        Assert.Equal(1.5f, new SerializedPrefsFloat("f", 0f).Value);
        Assert.Equal("text", new SerializedPrefsString("s", "").Value);
        Assert.Equal(time, new SerializedPrefsTime("t", DateTime.MinValue).Value);
    }

    [Fact]
    public void SavedTimesAndSheetNumbersReadTheSameWhateverTheDeviceCulture()
    {
        // CurrentCulture is set for the current thread, so the original is restored in finally
        // even when an assertion fails.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // A culture without AM/PM markers: a morning time still reads back as the morning.
            var noMarkers = (CultureInfo)new CultureInfo("ru-RU").Clone();
            noMarkers.DateTimeFormat.AMDesignator = noMarkers.DateTimeFormat.PMDesignator = "";
            CultureInfo.CurrentCulture = noMarkers;
            var morning = new DateTime(2024, 5, 6, 9, 30, 15);
            new SerializedPrefsTime("t", DateTime.MinValue).Value = morning;
            Assert.Equal(morning, new SerializedPrefsTime("t", DateTime.MinValue).Value);

            // The device language changes after a save; a time saved under the old form still reads.
            CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
            var afternoon = new DateTime(2024, 5, 6, 14, 30, 15);
            new SerializedPrefsTime("t", DateTime.MinValue).Value = afternoon;
            // Writes the time by hand in a 12-hour pattern whose tt marker comes from the current
            // culture, skipping the wrapper's own writer.
            PlayerPrefs.SetString("old", afternoon.ToString("yyyy.MM.dd hh.mm.ss tt zzz", CultureInfo.CurrentCulture));
            Assert.Equal(afternoon, new SerializedPrefsTime("old", DateTime.MinValue).Value);
            // Changing the culture after both writes checks that the wrapper's own format still
            // reads back under a different culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal(afternoon, new SerializedPrefsTime("t", DateTime.MinValue).Value);
            // The sheet text "2.5" must parse as 2.5 even under German, where the comma is the
            // decimal separator.
            Assert.Equal(2.5f, JsonConvert.DeserializeObject<Cell>("{\"v\":\"2.5\"}").GetAsFloat());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CsvGridSplitsQuotedFieldsAndSheetCellsReadAsNumbers()
    {
        // Two rows of three fields. The grid is indexed [column, row], so grid[1, 0] is the second
        // field of the first row. A quoted comma stays inside its field, and a doubled quote
        // becomes one quote.
        var grid = CSVReader.SplitCsvGrid("name,\"a, b\",3\nx,\"say \"\"hi\"\"\",4");
        Assert.Equal("a, b", grid[1, 0]);
        Assert.Equal("say \"hi\"", grid[1, 1]);
        Assert.Equal("4", grid[2, 1]);

        // A minimal sheet response with one row of three cells. The third cell is a JSON null.
        var sheet = JsonConvert.DeserializeObject<Spreadsheet>(
            "{\"status\":\"ok\",\"table\":{\"cols\":[{\"id\":\"A\",\"label\":\"key\",\"type\":\"string\"}]," +
            "\"rows\":[{\"c\":[{\"v\":\"12\"},{\"v\":\"2.5\"},null]}]}}");
        var cells = sheet.table.rows[0].c;
        Assert.Equal(12, cells[0].GetAsInt());
        Assert.Equal(2.5f, cells[1].GetAsFloat());
        // The null third cell must count as empty.
        Assert.True(cells[2].IsNullOrEmpty());
    }
}
