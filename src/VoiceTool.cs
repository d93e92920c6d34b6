/*
 * Speaks text with the installed speech voices and plays sound files, using a voice, rate and
 * volume read from a JSON settings file in a config folder under the application base directory.
 * The first spoken message triggers a one-time setup that loads or creates those settings and
 * applies them to a single shared SpeechSynthesizer. If the file is missing, it is generated from
 * the enabled installed voices. A lock guards settings reads and writes, and speech and settings
 * failures are logged or reported through the return values.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Media;
using System.Speech.Synthesis;
using BRINEZA.Log;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 语音工具类
    /// </summary>
    public static class VoiceTool
    {
        /// <summary>
        /// 语音播放配置类
        /// </summary>
        public class config
        {
            //音色名称
            public string name { get; set; }
            //语速
            public int rate { get; set; }
            //音量
            public int volume { get; set; }
            //音色列表（已安装的音色名称列表）
            public string voicelist { get; set; }
        }
        /// <summary>
        /// 配置读写锁
        /// </summary>
        private static object Config_Lock = new object();
        /// <summary>
        /// 配置文件夹路径
        /// </summary>
        private static string ConfigFolder = AppDomain.CurrentDomain.BaseDirectory + "config";
        /// <summary>
        /// 配置文件路径
        /// </summary>
        private static string ConfigPath = ConfigFolder + "\\SocketConfig.json";
        /// <summary>
        /// 语音合成对象
        /// </summary>
        private static SpeechSynthesizer synth = new SpeechSynthesizer();
        /// <summary>
        /// 是否已初始化
        /// </summary>
        private static bool initialized = false;
        /// <summary>
        /// 语音播放配置数据对象
        /// </summary>
        private static config? configData = null;
        /// <summary>
        /// 语音播放配置数据获取函数
        /// </summary>
        private static config? ConfigData
        {
            // Returns the cached settings when present. Otherwise it parses the settings file, or
            // builds defaults, writes them to disk and caches them. Any exception is logged and
            // yields null.
            get
            {
                lock (Config_Lock)
                {
                    try
                    {
                        if (configData != null)
                            return configData;
                        if (File.Exists(ConfigPath))
                        {
                            // The parsed object is returned without being stored in configData, so
                            // every read while the file exists parses the file again.
                            return JsonTool.StringToJsonEntity<config>(FileTool.FileToString(ConfigPath));
                        }
                        else
                        {
                            //判断config文件夹是否存在
                            if (!Directory.Exists(ConfigFolder))
                            {
                                Directory.CreateDirectory(ConfigFolder);//不存在，则创建config文件夹
                            }
                            //生成默认配置
                            string voicelist = string.Empty;
                            // Builds a comma-separated list of the names of enabled voices, for
                            // example "A,B", to store as voicelist.
                            ReadOnlyCollection<InstalledVoice> installedVoices = synth.GetInstalledVoices();
                            foreach (InstalledVoice voice in installedVoices)
                            {
                                if (voice.VoiceInfo.Name != null
                                    && voice.Enabled)
                                {
                                    // The separator goes only between names, so the list has no
                                    // leading comma.
                                    if (voicelist != "")
                                        voicelist += ",";
                                    voicelist += voice.VoiceInfo.Name;
                                }
                            }
                            // The first listed voice becomes the default. With no enabled voices,
                            // Split yields one empty string, so name is empty. Rate 5 and volume
                            // 100 map to the synthesizer's neutral speed and full volume in Init.
                            config conf = new config
                            {
                                name = voicelist.Split(',')[0],
                                rate = 5,
                                volume = 100,
                                voicelist = voicelist,
                            };
                            // The defaults are written before caching, so the next start reads
                            // them from the file.
                            FileTool.StringToFile(ConfigPath, JsonTool.JsonEntityToString(conf));
                            configData = conf;
                            return conf;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Error("语音播放配置数据获取异常：" + e.Message);
                        return null;
                    }
                }
            }
            set
            {
                lock (Config_Lock)
                {
                    // Only the file is written. The cached configData is left unchanged.
                    FileTool.StringToFile(ConfigPath, JsonTool.JsonEntityToString(value));
                }
            }
        }
        /// <summary>
        /// 语音播放类初始化函数
        /// </summary>
        private static bool Init()
        {
            try
            {
                if (!initialized)
                {
                    // Runs only until setup succeeds. If ConfigData is null or SelectVoice rejects
                    // the name, the exception lands in the catch and Init returns false, so the
                    // next call tries again.
                    synth.SpeakAsyncCancelAll();
                    synth.SelectVoice(ConfigData.name);
                    // Maps the stored rate onto the synthesizer's -10 to 10 scale. For example, 5
                    // gives 0, 9 gives 10 and 1 gives -10. Values outside 1 to 9 fall outside that
                    // range.
                    synth.Rate = (int)(((ConfigData.rate - 5) * 25 / 10.0));
                    // Maps the stored volume onto 0 to 100. For example, 100 gives 100, 1 gives 0
                    // and 50 gives (49*100/99.0) = 49.49, truncated to 49.
                    synth.Volume = (int)(((ConfigData.volume - 1) * 100 / 99.0));
                    synth.SpeakAsync("语音初始化正常!");
                    // The flag is set only after every setting has been applied, and StopPlaySound
                    // and PlaySound refuse to work until it is true.
                    initialized = true;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 播放字符串函数
        /// </summary>
        /// <param name="Msg">字符串消息</param>
        /// <returns>播放成功返回true，否则返回false</returns>
        public static bool PlayString(string Msg)
        {
            try
            {
                if (Init())
                {
                    // Cancels any queued or ongoing speech so that the new message starts at once.
                    StopPlaySound();
                    PlaySound(Msg, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("播放语音异常：" + e.Message);
            }
            return false;
        }
        /// <summary>
        /// 播放音频文件函数
        /// </summary>
        /// <param name="filePath">音频文件路径</param>
        /// <returns>播放成功返回true，否则返回false</returns>
        public static bool PlayAudioFile(string filePath)
        {
            try
            {
                // SoundPlayer.Play starts playback asynchronously. Load or playback errors are
                // swallowed and reported as false.
                using (SoundPlayer player = new SoundPlayer())
                {
                    player.SoundLocation = filePath;
                    player.Play();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 停止播放声音
        /// </summary>
        private static int StopPlaySound()
        {
            // Returns -1 before setup, 0 on success and -2 when cancellation throws.
            if (!initialized)
            {
                return -1;
            }
            try
            {
                synth.SpeakAsyncCancelAll();
                return 0;
            }
            catch (Exception e)
            {
                LogHelper.Error("停止播放声音异常：" + e.Message);
                return -2;
            }
        }
        /// <summary>
        /// 播放声音
        /// </summary>
        /// <param name="text">语音文本</param>
        /// <param name="isError">是否是报错</param>
        /// <returns>播放成功返回0，失败返回负数</returns>
        private static int PlaySound(string text, bool isError)
        {
            if (!initialized)
            {
                return -1;
            }
            try
            {
                // Queues the text and returns at once without waiting for speech to finish, so 0
                // means queued rather than spoken.
                synth.SpeakAsync(text);
                return 0;
            }
            catch (Exception e)
            {
                LogHelper.Error("播放声音异常：" + e.Message);
                return -2;
            }
        }
    }
}
