/*
 * Base for the game's xunit tests: each test gets a new temporary PlayerPrefs folder and a fixed
 * Random seed, and the folder is deleted on Dispose. The helpers find scene objects by name, and
 * StartSaved writes the prefs before starting the player. Parallel runs are turned off because
 * Engine, Input and PlayerPrefs keep static state that all tests share.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Loads the player's own objects with saved prefs in a folder of its own.</summary>
    public abstract class GameTest : IDisposable
    {
        readonly string prefs = Directory.CreateTempSubdirectory().FullName;

        protected GameTest()
        {
            // Setting Folder also drops the cached values, so no prefs carry over from an earlier
            // test.
            PlayerPrefs.Folder = prefs;
            // A fixed seed makes random choices repeat from run to run.
            UnityEngine.Random.InitState(1);
        }

        public void Dispose() => Directory.Delete(prefs, true);

        protected static GameManager Gm => GameObject.Find("GameManager").GetComponent<GameManager>();
        protected static GameObject Car => GameObject.Find("car_mds");
        protected static T Find<T>(string name) where T : class => GameObject.Find(name)?.GetComponent<T>();
        protected static string TextOf(string name) => Find<Text>(name).text;
        protected static GameObject[] Named(string name) => Engine.Objects.Where(o => o.name == name).ToArray();
        protected static float Speed(GameObject go) => go.GetComponent<Rigidbody>().velocity.magnitude;
        protected static float Heading(GameObject go) => go.transform.rotation.eulerAngles.y;

        /// <summary>Starts the player as saved before: chooser answered, every level unlocked.</summary>
        protected static void StartSaved(int coins = 0, int controlType = 0)
        {
            PlayerPrefs.SetInt("firstTime", 1);
            PlayerPrefs.SetInt("maxUnlockLevel", 10);
            PlayerPrefs.SetInt("musicState", 1);
            PlayerPrefs.SetInt("soundsState", 1);
            PlayerPrefs.SetInt("coinsCount", coins);
            PlayerPrefs.SetInt("controlType", controlType);
            // The prefs are only set in memory, never saved to the file, but every read goes
            // through the same cache.
            Player.Start();
        }

        /// <summary>Taps the level's button and waits for the fade and the countdown.</summary>
        protected static void Play(int level)
        {
            Player.Tap("LevelButton(Clone)", level);
            Player.Wait(5.1f);
        }
    }
}
