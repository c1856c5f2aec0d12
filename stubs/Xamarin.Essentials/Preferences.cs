// Stand-in for Xamarin.Essentials Preferences, as Utils.GetData/SetData/ContainsData use it:
// Get/Set/ContainsKey for string, bool, int, long, float and DateTime, kept in a JSON file
// (preferences.json) under StandInSettings.DataDirectory so they survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This stub offers no Remove, Clear, double overloads or sharedName variants, which
    /// Xamarin.Essentials Preferences has, and it keeps everything in one JSON file rather than
    /// platform storage.
    /// </summary>
    public static class Preferences
    {
        static Dictionary<string, string> valeurs;

        static string Fichier => Path.Combine(StandInSettings.DataDirectory, "preferences.json");

        static Dictionary<string, string> Valeurs => valeurs ??= File.Exists(Fichier)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Fichier))
            : new Dictionary<string, string>();

        static string Lit(string key)
        {
            lock (typeof(Preferences))
                return Valeurs.TryGetValue(key, out var v) ? v : null;
        }

        static void Ecrit(string key, string value)
        {
            lock (typeof(Preferences))
            {
                if (value == null) Valeurs.Remove(key); else Valeurs[key] = value;
                Directory.CreateDirectory(StandInSettings.DataDirectory);
                File.WriteAllText(Fichier, JsonSerializer.Serialize(Valeurs));
            }
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static bool ContainsKey(string key) => Lit(key) != null;

        public static string Get(string key, string defaultValue) => Lit(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => Lit(key) is string v ? bool.Parse(v) : defaultValue;
        public static int Get(string key, int defaultValue) => Lit(key) is string v ? int.Parse(v, inv) : defaultValue;
        public static long Get(string key, long defaultValue) => Lit(key) is string v ? long.Parse(v, inv) : defaultValue;
        public static float Get(string key, float defaultValue) => Lit(key) is string v ? float.Parse(v, inv) : defaultValue;
        public static DateTime Get(string key, DateTime defaultValue) => Lit(key) is string v ? DateTime.FromBinary(long.Parse(v, inv)) : defaultValue;

        public static void Set(string key, string value) => Ecrit(key, value);
        public static void Set(string key, bool value) => Ecrit(key, value.ToString());
        public static void Set(string key, int value) => Ecrit(key, value.ToString(inv));
        public static void Set(string key, long value) => Ecrit(key, value.ToString(inv));
        public static void Set(string key, float value) => Ecrit(key, value.ToString("R", inv));
        public static void Set(string key, DateTime value) => Ecrit(key, value.ToBinary().ToString(inv));
    }
}
