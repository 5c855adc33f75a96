/*
 * Gives a settings class static helpers that turn its JSON text into an instance and back. The
 * type parameter is the deriving class itself, so FromFile and FromJson return that concrete type.
 * FromFile reads the file and passes its text to FromJson, while ToFile writes indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// Provides access to Newtonsoft.Json serializer, reading and writing to the file
    /// depending on own derived type.
    /// </summary>
    /// <typeparam name="T">Type of the owner (T derives from JsonBase)</typeparam>
    public class JsonBase<T> where T : JsonBase<T>
    {
        public static T FromFile(string file)
        {
            // Because T is a class, a missing file is reported by returning null plus a debug log
            // entry, not by an exception.
            if (!File.Exists(file))
            {
                AppServices.Logger.Debug("Cannot read file '" + file + "' because it does not exist!");
                return default(T);
            }

            return FromJson(File.ReadAllText(file));
        }

        public static void ToFile(T t, string file)
        {
            try
            {
                File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(t, Newtonsoft.Json.Formatting.Indented));
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing directory triggers a retry: the directory is created, and the
                // object is serialized and written once more. Any failure on this second attempt,
                // or any other exception, reaches the caller.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(t, Newtonsoft.Json.Formatting.Indented));
            }
        }

        public static T FromJson(string json)
        {
            try
            {
                // MissingMemberHandling.Error makes a JSON property with no matching member in T
                // throw instead of being ignored.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Error
                };
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception e)
            {
                AppServices.Logger.Error("Error Loading Json string: " + e.Message);
                // Rethrown after logging, so callers still see the failure.
                throw;
            }
        }
    }
}
