// Stand-in for Easy Save 3 (ES3, global namespace): a key/value store kept in plain JSON files
// under Application.persistentDataPath (relative paths are joined to it), each file an object of
// key -> value. Values are serialized with System.Text.Json over fields, as Unity serializes
// [Serializable] structs. Location.Cache works on an in-memory copy of the file, loaded from disk
// on first touch and written back by StoreCachedFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public class ES3Settings {
    internal readonly string path;

    public ES3Settings(string path, ES3.Location location) {
        this.path = path;
    }
}

public static class ES3 {
    public enum Location {
        Cache,
    }

    private static readonly Dictionary<string, JsonObject> s_cache = new Dictionary<string, JsonObject>();

    private static readonly JsonSerializerOptions s_options = CreateOptions();

    static ES3() {
        Engine.Resetting += DeleteEntireCache;
    }

    public static void Save<T>(string key, T value, ES3Settings settings) {
        Cached(FullPath(settings.path))[key] = JsonSerializer.SerializeToNode(value, s_options);
    }

    /// <summary>The saved value, or defaultValue when the key or the file is missing.</summary>
    public static T Load<T>(string key, T defaultValue, ES3Settings settings) {
        JsonObject file = Cached(FullPath(settings.path));
        if (!file.TryGetPropertyValue(key, out JsonNode node)) {
            return defaultValue;
        }

        return node == null ? default : node.Deserialize<T>(s_options);
    }

    /// <summary>Writes the cached copy of the file to disk; does nothing if it is not cached.</summary>
    public static void StoreCachedFile(string filePath) {
        string fullPath = FullPath(filePath);
        if (s_cache.TryGetValue(fullPath, out JsonObject file)) {
            WriteToDisk(fullPath, file);
        }
    }

    public static bool FileExists(string filePath) {
        return File.Exists(FullPath(filePath));
    }

    /// <summary>Deletes the file on disk; a cached copy stays until DeleteEntireCache.</summary>
    public static void DeleteFile(string filePath) {
        string fullPath = FullPath(filePath);
        if (File.Exists(fullPath)) {
            File.Delete(fullPath);
        }
    }

    /// <summary>Also run on engine reset between tests.</summary>
    public static void DeleteEntireCache() {
        s_cache.Clear();
    }

    private static string FullPath(string a_path) {
        return Path.GetFullPath(Path.Combine(Application.persistentDataPath, a_path));
    }

    private static JsonObject Cached(string a_fullPath) {
        if (!s_cache.TryGetValue(a_fullPath, out JsonObject file)) {
            file = ReadFromDisk(a_fullPath);
            s_cache[a_fullPath] = file;
        }

        return file;
    }

    private static JsonObject ReadFromDisk(string a_fullPath) {
        if (!File.Exists(a_fullPath)) {
            return new JsonObject();
        }

        string json = File.ReadAllText(a_fullPath);
        if (string.IsNullOrWhiteSpace(json)) {
            return new JsonObject();
        }

        JsonNode root = JsonNode.Parse(json);
        if (root is JsonObject file) {
            return file;
        }

        throw new FormatException("Save file " + a_fullPath + " does not hold a JSON object.");
    }

    private static void WriteToDisk(string a_fullPath, JsonObject a_file) {
        string folder = Path.GetDirectoryName(a_fullPath);
        if (!string.IsNullOrEmpty(folder)) {
            Directory.CreateDirectory(folder);
        }

        File.WriteAllText(a_fullPath, a_file.ToJsonString(s_options));
    }

    private static JsonSerializerOptions CreateOptions() {
        var resolver = new DefaultJsonTypeInfoResolver();
        // Objects are saved by their fields only, as Unity serializes them; computed properties
        // (such as a vector's normalized) are left out.
        resolver.Modifiers.Add(a_typeInfo => {
            if (a_typeInfo.Kind != JsonTypeInfoKind.Object) {
                return;
            }

            for (int i = a_typeInfo.Properties.Count - 1; i >= 0; i--) {
                if (a_typeInfo.Properties[i].AttributeProvider is PropertyInfo) {
                    a_typeInfo.Properties.RemoveAt(i);
                }
            }
        });

        return new JsonSerializerOptions {
            IncludeFields = true,
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = resolver,
        };
    }
}
