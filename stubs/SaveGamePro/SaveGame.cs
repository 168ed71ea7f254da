// Stand-in for BayatGames SaveGamePro: each identifier is a JSON file under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace BayatGames.SaveGamePro
{
    public static class SaveGame
    {
        static string PathOf(string identifier) => Path.Combine(Application.persistentDataPath, identifier + ".json");

        public static void Save<T>(string identifier, T value)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(identifier), JsonSerializer.Serialize(value));
        }

        public static T Load<T>(string identifier)
        {
            string file = PathOf(identifier);
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : default(T);
        }
    }
}
