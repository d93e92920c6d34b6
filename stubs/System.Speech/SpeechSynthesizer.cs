/*
 * Stand-in for Windows' System.Speech (System.Speech.Synthesis), which Mono does not have. It holds
 * only the members the library calls and hands the work to Debian's espeak-ng: the installed voices
 * are those `espeak-ng --voices` lists, and each text is synthesized by `espeak-ng --stdout` and
 * played through System.Media.SoundPlayer, one text after another.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading;

namespace System.Speech.Synthesis
{
    /// <summary>
    /// In this stub Enabled is fixed at true and read-only, unlike System.Speech, where
    /// InstalledVoice.Enabled can also be set.
    /// </summary>
    public class VoiceInfo
    {
        internal VoiceInfo(string name) { Name = name; }

        public string Name { get; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(string name) { VoiceInfo = new VoiceInfo(name); }

        public VoiceInfo VoiceInfo { get; }

        public bool Enabled { get; } = true;
    }

    public sealed class SpeechSynthesizer
    {
        private readonly object sync = new object();
        private readonly Queue<string> queue = new Queue<string>();
        private bool speaking;
        private Process synthesis;
        private SoundPlayer player;
        private string voice;
        private int cancelCount;

        /// <summary>-10 (slowest) to 10 (fastest).</summary>
        public int Rate { get; set; }

        /// <summary>0 to 100.</summary>
        public int Volume { get; set; } = 100;

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            // Columns: Pty Language Age/Gender VoiceName File Other Languages; the name has underscores for spaces.
            string list = Encoding.UTF8.GetString(Run("--voices", null));
            return list.Split('\n').Skip(1)
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(columns => columns.Length > 3)
                .Select(columns => new InstalledVoice(columns[3].Replace('_', ' ')))
                .ToList().AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            if (!GetInstalledVoices().Any(v => v.VoiceInfo.Name == name))
            {
                throw new ArgumentException("Cannot set voice. No matching voice is installed or the voice was disabled.", nameof(name));
            }
            voice = name;
        }

        /// <summary>
        /// In this stub SpeakAsync returns nothing, unlike System.Speech, which returns the Prompt
        /// it queued.
        /// </summary>
        public void SpeakAsync(string textToSpeak)
        {
            lock (sync)
            {
                queue.Enqueue(textToSpeak);
                if (!speaking)
                {
                    speaking = true;
                    new Thread(SpeakQueue) { IsBackground = true }.Start();
                }
            }
        }

        public void SpeakAsyncCancelAll()
        {
            lock (sync)
            {
                queue.Clear();
                cancelCount++;
                try { synthesis?.Kill(); } catch (InvalidOperationException) { }
                player?.Stop();
            }
        }

        private void SpeakQueue()
        {
            while (true)
            {
                string text;
                int cancelled;
                lock (sync)
                {
                    if (queue.Count == 0)
                    {
                        speaking = false;
                        return;
                    }
                    text = queue.Dequeue();
                    cancelled = cancelCount;
                }
                // espeak-ng's speed is in words a minute: 80 at rate -10, 175 at 0, 450 at 10; its amplitude 100 is normal.
                int speed = 175 + (int)(Rate * (Rate < 0 ? 9.5 : 27.5));
                // In this stub Rate and Volume go to espeak-ng as they were set, with no range
                // check, unlike System.Speech, whose setters throw ArgumentOutOfRangeException for
                // values outside -10..10 and 0..100.
                string arguments = (voice == null ? "" : "-v \"" + voice + "\" ") + "-s " + speed + " -a " + Volume + " --stdin --stdout";
                byte[] wav;
                try
                {
                    wav = Run(arguments, text);
                }
                catch (Exception)
                {
                    continue;
                }
                if (wav.Length <= 44)
                {
                    continue;
                }
                // A WAV written to a pipe leaves its sizes unknown; fill them in.
                BitConverter.GetBytes(wav.Length - 8).CopyTo(wav, 4);
                BitConverter.GetBytes(wav.Length - 44).CopyTo(wav, 40);
                lock (sync)
                {
                    if (cancelled != cancelCount)
                    {
                        continue;
                    }
                    player = new SoundPlayer(new MemoryStream(wav));
                }
                try
                {
                    player.PlaySync();
                }
                catch (Exception)
                {
                }
            }
        }

        private byte[] Run(string arguments, string input)
        {
            var start = new ProcessStartInfo("espeak-ng", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = input != null,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(start))
            {
                if (input != null)
                {
                    lock (sync) { synthesis = process; }
                    var writer = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false));
                    writer.Write(input);
                    writer.Close();
                }
                var buffer = new MemoryStream();
                process.StandardOutput.BaseStream.CopyTo(buffer);
                process.WaitForExit();
                lock (sync) { synthesis = null; }
                return buffer.ToArray();
            }
        }
    }
}
