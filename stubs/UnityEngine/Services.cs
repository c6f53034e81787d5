// Plain stand-in for the Unity engine: stored preferences, downloads, textures, text and the device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Preferences live in a text file beside the program, and each SetString writes it at
        /// once, unlike Unity's platform store.
        /// </summary>
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, string> Load() => File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static bool HasKey(string key) => Load().ContainsKey(key);

        public static string GetString(string key) => Load().GetValueOrDefault(key, "");

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll() => File.Delete(file);
    }

    public class WWW
    {
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            download = new HttpClient().GetByteArrayAsync(url);
        }

        public static string EscapeURL(string text) => Uri.EscapeDataString(text);

        public bool isDone => download.IsCompleted;

        byte[] bytes => download.IsCompletedSuccessfully ? download.Result : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>
        /// Keeps the raw downloaded bytes without decoding an image, unlike Unity.
        /// </summary>
        public Texture2D texture => new Texture2D { bytes = bytes };

        internal void Wait() => ((IAsyncResult)download).AsyncWaitHandle.WaitOne();
    }

    public class Texture
    {
    }

    public class Texture2D : Texture
    {
        public byte[] bytes;
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public static class iPhoneSettings
    {
        public static string uniqueIdentifier => Environment.MachineName;
    }
}

namespace UnityScript.Lang
{
    public class Array
    {
        readonly List<object> items = new List<object>();

        public int length => items.Count;

        public object this[int index] => items[index];

        public void Add(object item) => items.Add(item);

        public void Clear() => items.Clear();
    }
}
