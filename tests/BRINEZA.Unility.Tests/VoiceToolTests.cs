/*
 * Drives VoiceTool's speech and WAV playback on a machine with espeak-ng. Checks the JSON settings
 * file VoiceTool keeps beside the binaries.
 */
using Newtonsoft.Json.Linq;

namespace BRINEZA.Unility.Tests
{
    public class VoiceToolTests
    {
        // VoiceTool's own settings path: on Linux one file name holding a backslash.
        private static readonly string SettingsPath = AppDomain.CurrentDomain.BaseDirectory + "config\\SocketConfig.json";

        [Fact]
        public void PlayString_RefusesAnUninstalledVoiceThenWritesDefaultSettings()
        {
            // A voice name espeak-ng doesn't list makes PlayString return false.
            File.WriteAllText(SettingsPath, "{\"name\":\"No Such Voice\",\"rate\":5,\"volume\":100,\"voicelist\":\"No Such Voice\"}");
            Assert.False(VoiceTool.PlayString("refused"));

            // Without the settings file, PlayString speaks with defaults and writes them to the
            // file.
            File.Delete(SettingsPath);
            Assert.True(VoiceTool.PlayString("hello"));

            var settings = JObject.Parse(File.ReadAllText(SettingsPath));
            // Skips the header line of the voice table, splits on whitespace and takes the fourth
            // column with underscores turned into spaces.
            var voices = Programs.Output("espeak-ng", "--voices").Split('\n').Skip(1).Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(columns => columns.Length > 3).Select(columns => columns[3].Replace('_', ' ')).ToList();
            Assert.Contains("English (America)", voices);
            Assert.Equal(string.Join(",", voices), (string)settings["voicelist"]);
            // The default voice is the first listed, with rate 5 and volume 100.
            Assert.Equal(voices[0], (string)settings["name"]);
            Assert.Equal(5, (int)settings["rate"]);
            Assert.Equal(100, (int)settings["volume"]);
        }

        [Fact]
        public void PlayAudioFile_PlaysAWav()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            // espeak-ng writes the spoken word to the WAV file named after -w.
            Programs.Output("espeak-ng", "-w \"" + path + "\" sound");
            Assert.True(File.Exists(path));

            Assert.True(VoiceTool.PlayAudioFile(path));
        }
    }
}
