// Stand-in for the game engine (UnityEngine), which is not here: logging, saved preferences,
// resources, audio (kept, with no sound device), this machine's system information and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    /// <summary>Kept in a JSON file: PLAYERPREFS_FILE, or PlayerPrefs.json beside the program.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ??
                       Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
            }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        /// <summary>
        /// Rewrites the whole file on every set, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }

        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            values = new Dictionary<string, JsonElement>();
            File.Delete(FilePath);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Loads from the Resources folder shipped beside the program: text files and WAV clips.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (var file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                Object asset;
                if (file.EndsWith(".wav")) asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
                else asset = new TextAsset { text = File.ReadAllText(file) };
                asset.name = Path.GetFileName(path);
                if (type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        private static float WavLength(byte[] wav)
        {
            var byteRate = BitConverter.ToInt32(wav, 28);
            return byteRate == 0 ? 0 : (wav.Length - 44) / (float)byteRate;
        }

        /// <summary>
        /// Frees nothing and returns a fresh operation, where Unity unloads the assets no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>Keeps what it plays; there is no sound device.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Stays true after the clip's length has passed, where Unity's turns false once a clip
        /// that does not loop ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }

        public void Stop() { isPlaying = false; }

        public void Pause() { isPlaying = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // Only records the clip's name for tests to read and ignores the position, where Unity
            // plays the clip on a temporary object placed there.
            StandIn.Engine.ClipsPlayed.Add(clip == null ? null : clip.name);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }

        public static string deviceModel { get { return Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")"; } }

        /// <summary>
        /// Fixed values, where Unity reports the real graphics device and its memory.
        /// </summary>
        public static string graphicsDeviceName { get { return "None"; } }

        public static int graphicsMemorySize { get { return 0; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        public static int processorCount { get { return Environment.ProcessorCount; } }

        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    /// <summary>A real HTTP POST; a coroutine that yields it waits until it is done.</summary>
    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        internal static int inFlight;
        private volatile bool done;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (var header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(request));
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                var response = await client.SendAsync(request);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
            System.Threading.Interlocked.Decrement(ref inFlight);
        }

        public bool isDone { get { return done; } }

        public string error { get; private set; }

        public string text { get; private set; }
    }

    public class Camera : Behaviour { }

    public class GUIStyle { }
}
