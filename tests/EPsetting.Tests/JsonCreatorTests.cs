using System.IO;
using System.Text.Json;
using epSettingApp;
using Xunit;

namespace EPsetting.Tests
{
    public class JsonCreatorTests
    {
        private static string TempFile(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void PanelSettingsFile_KeepsItsValuesThroughParseAndCreate()
        {
            string path = TempFile("{\"DefaultApp\":\"com.example.player\",\"Language\":\"ja-JP\",\"Timezone\":\"Asia/Tokyo\",\"Time\":\"9:30\"," +
                "\"WiFiSetting\":{\"NetworkEnable\":\"on\",\"SSID\":\"shop\",\"Security\":\"WPA2-Enterprise\",\"WiFi_802_Auth\":\"PEAP\",\"WiFi_802_User\":\"u1\"}}");
            var json = new JsonCreator();

            EP_Settings read = json.Parse_setting(path);
            File.WriteAllText(path, json.Create(read));
            EP_Settings again = json.Parse_setting(path);

            Assert.Equal("com.example.player", again.DefaultApp);
            Assert.Equal("ja-JP", again.Language);
            Assert.Equal("Asia/Tokyo", again.Timezone);
            Assert.Equal("9:30", again.Time);
            Assert.Equal("shop", again.WiFiSetting.SSID);
            Assert.Equal("WPA2-Enterprise", again.WiFiSetting.Security);
            Assert.Equal("u1", again.WiFiSetting.WiFi_802_User);
        }

        [Fact]
        public void ShippedPanelDefaults_FillEveryFieldAndSurviveCreate()
        {
            var json = new JsonCreator();

            EP_Settings defaults = json.Parse_setting(Path.Combine("tmp", "Configuration_system_setting_default.dat"));

            Assert.Equal("com.tpv.slideshow", defaults.DefaultApp);
            Assert.Equal("en-US", defaults.Language);
            Assert.Equal("on", defaults.WiFiSetting.DHCP);
            Assert.Equal("off", defaults.WiFiSetting.NetworkEnable);
            Assert.Equal("", defaults.Timezone);
            foreach (var property in typeof(WiFi_Setting).GetProperties())
            {
                Assert.NotNull(property.GetValue(defaults.WiFiSetting));
            }
            string path = TempFile(json.Create(defaults));
            Assert.Equal(json.Create(defaults), json.Create(json.Parse_setting(path)));
        }

        [Fact]
        public void StatusFile_ReadsTheStatusBlockBesideTheSettings()
        {
            string path = TempFile("{\"Status\":{\"Model\":\"EP-T320\",\"SerialNo\":\"SN1\",\"WiFiStatus\":{\"IPAddress\":\"127.0.0.1\"}}," +
                "\"DefaultApp\":\"com.tpv.slideshow\",\"WiFiSetting\":{\"DHCP\":\"off\"}}");

            EP_StatusSettings status = new JsonCreator().Parse_status_setting(path);

            Assert.Equal("EP-T320", status.Status.Model);
            Assert.Equal("SN1", status.Status.SerialNo);
            Assert.Equal("127.0.0.1", status.Status.WiFiStatus.IPAddress);
            Assert.Equal("off", status.WiFiSetting.DHCP);
        }

        [Fact]
        public void SlideshowSettings_ReadTheShippedDefaultsAndWriteTheCheckedKey()
        {
            var json = new JsonCreator();

            EP_SSsettings ss = json.Parse_SS(Path.Combine("tmp", "config_default.json"));

            Assert.False(ss.autoSlide);
            Assert.Equal(3600, ss.interval);
            Assert.Empty(ss.imageList);
            ss.cycleTime.@checked = true;
            ss.imageList.Add("a.png");
            using (JsonDocument doc = JsonDocument.Parse(json.Create(ss)))
            {
                Assert.True(doc.RootElement.GetProperty("cycleTime").GetProperty("checked").GetBoolean());
                Assert.Equal("a.png", doc.RootElement.GetProperty("imageList")[0].GetString());
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{}\n")]
        public void MissingOrTinyFile_GivesADefaultObjectNotNull(string text)
        {
            string path = text == null ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) : TempFile(text);
            var json = new JsonCreator();

            Assert.NotNull(json.Parse_setting(path));
            Assert.NotNull(json.Parse_status_setting(path));
            Assert.NotNull(json.Parse_SS(path));
            Assert.Null(json.Parse_SS(path).imageList);
        }
    }
}
