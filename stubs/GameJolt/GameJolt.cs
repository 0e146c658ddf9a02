// Stand-in for the Game Jolt API, a sign-in and score service that these machines can't reach:
// the user signed in is the one GJ_USERNAME names (none without it), scores are kept here per
// table, and the leaderboard window is a printout plus its table button in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameJolt.API.Core
{
    public class MonoSingleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }
}

namespace GameJolt.API
{
    public class User
    {
        public string Name;
    }

    public class Manager : Core.MonoSingleton<Manager>
    {
        // A test may sign a user in or out.
        public User CurrentUser { get; set; }

        public Manager()
        {
            string name = Environment.GetEnvironmentVariable("GJ_USERNAME");
            if (!string.IsNullOrEmpty(name))
                CurrentUser = new User { Name = name };
        }
    }

    public static class Scores
    {
        public static readonly Dictionary<int, List<string>> tables = new Dictionary<int, List<string>>();

        public static void Add(int value, string text, int table, string extraData, Action<bool> callback)
        {
            User user = Core.MonoSingleton<Manager>.Instance.CurrentUser;
            if (user != null)
            {
                if (!tables.ContainsKey(table))
                    tables[table] = new List<string>();
                tables[table].Add(user.Name + " " + value + " (" + text + ")");
            }
            if (callback != null)
                callback(user != null);
        }
    }
}

namespace GameJolt.UI
{
    public class Manager : API.Core.MonoSingleton<Manager>
    {
        public void ShowLeaderboards()
        {
            foreach (KeyValuePair<int, List<string>> table in API.Scores.tables)
                Debug.Log("Leaderboard table " + table.Key + ": " + string.Join(", ", table.Value));
            new GameObject("TableButton(Clone)").AddComponent<UnityEngine.UI.Image>();
        }
    }
}
