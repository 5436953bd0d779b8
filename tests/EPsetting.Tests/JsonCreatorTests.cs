/*
 * Checks that JsonCreator reads and writes the panel's settings, status and slideshow JSON. Each
 * test parses a file, may edit the object, and serializes it with Create. The output is then
 * parsed again or inspected through JsonDocument. Shipped defaults come from the tmp folder under
 * the working directory; other inputs are written to temporary files by TempFile. The last test
 * fixes what a missing file or one holding only an empty object must give back.
 */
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
            // GetTempFileName creates an empty file with a unique name, which WriteAllText then
            // overwrites. These files are left behind after the tests.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void PanelSettingsFile_KeepsItsValuesThroughParseAndCreate()
        {
            var json = new JsonCreator();

            EP_Settings settings = json.Parse_setting(Path.Combine("tmp", "Configuration_system_setting_default.dat"));
            Assert.Equal("com.tpv.slideshow", settings.DefaultApp);
            Assert.Equal("en-US", settings.Language);
            Assert.Equal("on", settings.WiFiSetting.DHCP);
            Assert.Equal("", settings.Timezone);
            settings.Timezone = "Asia/Tokyo";
            settings.WiFiSetting.SSID = "shop";
            settings.WiFiSetting.WiFi_802_User = "u1";
            string path = TempFile(json.Create(settings));
            EP_Settings again = json.Parse_setting(path);

            Assert.Equal("Asia/Tokyo", again.Timezone);
            Assert.Equal("shop", again.WiFiSetting.SSID);
            Assert.Equal("u1", again.WiFiSetting.WiFi_802_User);
            // NetworkEnable is never touched in this test, yet "off" is expected after the round
            // trip.
            Assert.Equal("off", again.WiFiSetting.NetworkEnable);
            // Reflection walks every public property of WiFi_Setting. A property added later must
            // therefore also come back non-null from parsing Create's output.
            foreach (var property in typeof(WiFi_Setting).GetProperties())
            {
                Assert.NotNull(property.GetValue(again.WiFiSetting));
            }
        }

        [Fact]
        public void StatusFile_ReadsTheStatusBlockBesideTheSettings()
        {
            // The Status block sits at the top level beside ordinary settings keys, so
            // Parse_status_setting must read both from one file.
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
            // In the null case the random name is never created, so the file is missing. In the
            // other case it holds just "{}" and a newline.
            string path = text == null ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) : TempFile(text);
            var json = new JsonCreator();

            Assert.NotNull(json.Parse_setting(path));
            Assert.NotNull(json.Parse_status_setting(path));
            Assert.NotNull(json.Parse_SS(path));
            // Here imageList stays null, whereas the shipped defaults give an empty list.
            Assert.Null(json.Parse_SS(path).imageList);
        }
    }
}
