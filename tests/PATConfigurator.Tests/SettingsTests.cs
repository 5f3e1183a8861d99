/*
 * Checks the settings stores on files in the temporary folder. ApplicationSettingClass is opened,
 * written and disposed, then opened again on the same file to show that values, device types and
 * dictionaries persist. A default test setting is serialized to text and read back.
 * MeterSettingClass keeps values in a buffer until SaveBuffer writes them, and saving an empty
 * buffer removes its file.
 */
using System;
using System.IO;
using PAT815.ApplicationData;
using Xunit;
using static PAT815.ApplicationData.ApplicationSettingClass;
using MT = PATDataLink.CommunicationHandlers.CommunicationHandler.MeasurementType;

public class SettingsTests
{
    private static string NewFile()
    {
        // The file sits in a new folder that does not exist yet. Open must cope with that, and the
        // cleanup later deletes the whole folder.
        return Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid(), "settings.sqlite");
    }

    [Fact]
    public void NewSettingsFileKeepsSettingsDeviceTypesAndDictionaries()
    {
        string file = NewFile();
        using (ApplicationSettingClass s = new ApplicationSettingClass { customPathToSettingFile = file })
        {
            Assert.True(s.Open());
            s.Set(settingKey.main_PIN, "1234");
            s.Set(settingKey.main_UnNetwork, 230.5f);
            s.AutoIncrementON = false;
            Assert.True(s.DeviceTyps_Add("K1", "Kitchen", "Kettle"));
            // Code K1 is taken, so the second add fails and Toaster is never stored.
            Assert.False(s.DeviceTyps_Add("K1", "Kitchen", "Toaster"));
            s.DictionaryGet(DictionaryName.DeciveProducer, null);
            s.DictionaryAdd(DictionaryName.DeciveProducer, "Bosch");
            s.DictionaryAdd(DictionaryName.DeciveProducer, "ACME");
            // ACME is added twice, but the reopened dictionary lists it once, sorted before Bosch.
            s.DictionaryAdd(DictionaryName.DeciveProducer, "ACME");
        }
        using (ApplicationSettingClass s = new ApplicationSettingClass { customPathToSettingFile = file })
        {
            Assert.True(s.Open());
            Assert.Equal("1234", s.Get(settingKey.main_PIN, ""));
            Assert.Equal(230.5f, s.Get(settingKey.main_UnNetwork, 0f));
            Assert.False(s.AutoIncrementON);
            // ett is a fragment of Kettle, so the search finds the device type added above.
            Assert.Equal("Kettle", s.DeviceTyps_Get("ett").Rows[0]["DTY_Name"]);
            Assert.Equal(new[] { "ACME", "Bosch" }, s.DictionaryGet(DictionaryName.DeciveProducer, null).ConvertAll(d => d.value));
        }
        Directory.Delete(Path.GetDirectoryName(file), true);
    }

    [Fact]
    public void DefaultSettingReadsBackFromItsText()
    {
        string text = SerializeDefaulSettng(new defaultSettinTestParameterRPE { I = 2, limitR = 0.3f, time = 10, metodTest = 2 });
        // The target object comes from CreateSpecyficSetting for the Rpe type. time, set from the
        // int 10, reads back as 10f.
        defaultSettinTestParameterRPE back = (defaultSettinTestParameterRPE)DeserializeDefaultSetting(text, CreateSpecyficSetting(MT.Rpe));
        Assert.Equal(new object[] { 2, 0.3f, 10f, 2 }, new object[] { back.I, back.limitR, back.time, back.metodTest });
    }

    [Fact]
    public void MeterSettingsSaveAndAnEmptyBufferRemovesTheFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid() + ".sqlite");
        using (MeterSettingClass m = new MeterSettingClass(file))
        {
            Assert.True(m.Open());
            m.Set(MeterSettingClass.settingKey.editDeviceControl_description1Name, "Room");
            m.Set(MeterSettingClass.settingKey.Developer_WiFi_OFF, true);
            m.SaveBuffer();
        }
        using (MeterSettingClass m = new MeterSettingClass(file))
        {
            Assert.True(m.Open());
            Assert.Equal("Room", m.Get(MeterSettingClass.settingKey.editDeviceControl_description1Name, ""));
            Assert.True(m.Get(MeterSettingClass.settingKey.Developer_WiFi_OFF, false));
            // Clearing the buffer and saving it removes the settings file, so this test needs no
            // cleanup.
            m.ClearBuffer();
            m.SaveBuffer();
            Assert.False(m.FileConfigurationExists);
        }
    }
}
