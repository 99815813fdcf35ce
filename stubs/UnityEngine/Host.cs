// Stand-in for the Unity engine, written for this build: the host API that the start (example/)
// and the tests use to do Unity's part: build and wake a scene, run frames, send pause and quit,
// click and type as a player, and read the console screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStub
{
    public static class Host
    {
        /// <summary>Print the log and the screen on standard output (all of it is kept in Output too).</summary>
        public static bool Echo
        {
            get { return Runtime.Echo; }
            set { Runtime.Echo = value; }
        }

        public static List<string> Output
        {
            get { return Runtime.Output; }
        }

        public static string PersistentDataPath
        {
            get { return Application.s_persistentDataPath; }
            set { Application.s_persistentDataPath = value; }
        }

        public static string Version
        {
            get { return Application.version; }
            set { Application.version = value; }
        }

        /// <summary>True once Application.Quit ran or Quit was called: the host's loop ends.</summary>
        public static bool QuitRequested
        {
            get { return Runtime.QuitSent; }
        }

        /// <summary>Forgets the whole scene, time, queued calls and loaded prefs.</summary>
        public static void Reset()
        {
            foreach (var g in Runtime.SceneObjects())
            {
                g.m_destroyed = true;
                foreach (var c in g.m_components)
                    c.m_destroyed = true;
            }
            Runtime.Roots.Clear();
            Runtime.Live.Clear();
            Runtime.Invokes.Clear();
            Runtime.Coroutines.Clear();
            Runtime.PendingDestroy.Clear();
            lock (Runtime.Posted)
                Runtime.Posted.Clear();
            Runtime.Resources.Clear();
            Runtime.Shown.Clear();
            lock (Runtime.Output)
                Runtime.Output.Clear();
            Runtime.Loading = false;
            Runtime.QuitRequested = Runtime.QuitSent = false;
            Time.Reset();
            PlayerPrefs.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
            Facebook.Unity.FB.Reset();
        }

        /// <summary>Objects built until WakeScene do not wake, as a scene being loaded.</summary>
        public static void BeginScene()
        {
            Runtime.Loading = true;
        }

        /// <summary>Wakes the scene: scripts of the given types first, in that order (Script Execution Order), then the rest in hierarchy order.</summary>
        public static void WakeScene(params Type[] order)
        {
            Runtime.WakeScene(order);
        }

        /// <summary>A new object under parent (or at the root), placed before any component is added.</summary>
        public static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var g = new GameObject(name);
            if (parent != null)
                g.transform.SetParent(parent.transform, false);
            g.m_activeSelf = active;
            return g;
        }

        /// <summary>An asset outside the scene: its scripts do not run and it is not found; Instantiate gives a live copy.</summary>
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            Runtime.Roots.Remove(g);
            g.m_asset = true;
            return g;
        }

        public static void RegisterResource(string path, UnityEngine.Object asset)
        {
            Runtime.Resources[path] = asset;
        }

        /// <summary>Runs action on the main thread at the start of the next frame; callable from any thread.</summary>
        public static void Post(Action action)
        {
            lock (Runtime.Posted)
                Runtime.Posted.Enqueue(action);
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Runtime.Frame(deltaTime);
        }

        /// <summary>Runs that much game time at once, in frames of frameTime.</summary>
        public static void Run(float seconds, float frameTime = 0.02f)
        {
            for (var t = 0f; t < seconds - 0.0001f && !QuitRequested; t += frameTime)
                Runtime.Frame(frameTime);
        }

        public static void ApplicationPause(bool paused)
        {
            Runtime.SendToAll("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            Application.Quit();
            if (!Runtime.QuitSent)
            {
                Runtime.QuitSent = true;
                Runtime.SendToAll("OnApplicationQuit");
            }
        }

        public static GameObject Find(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>
        /// Clicks the active Button or Toggle whose object is named name ("Parent/Child" paths and a
        /// "#N" suffix for the Nth match work too): pointer-down handlers first, then the click if
        /// interactable. Blocked, as by Unity's raycaster, by an active CanvasGroup with
        /// blocksRaycasts drawn above it.
        /// </summary>
        public static bool Click(string name)
        {
            var target = FindTarget<Selectable>(name, g => g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null);
            if (target == null)
                return false;
            var order = Runtime.SceneObjects().ToList();
            foreach (var g in order.Skip(order.IndexOf(target) + 1))
            {
                var cg = g.GetComponent<CanvasGroup>();
                if (cg != null && cg.blocksRaycasts && g.activeInHierarchy && !Runtime.IsAncestor(g, target) && !Runtime.IsAncestor(target, g))
                {
                    Runtime.Print("click " + name + ": blocked by " + Runtime.PathOf(g));
                    return false;
                }
            }
            foreach (var h in target.GetComponents<IPointerDownHandler>())
            {
                try
                {
                    h.OnPointerDown(new PointerEventData(null));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            var selectable = target.GetComponent<Selectable>();
            if (!selectable.interactable || !selectable.enabled)
            {
                Runtime.Print("click " + name + ": not interactable");
                return false;
            }
            var button = target.GetComponent<Button>();
            if (button != null)
                button.onClick.Invoke();
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null)
                toggle.isOn = !toggle.isOn;
            return true;
        }

        /// <summary>Sets the text of the active InputField named name, as the player types it.</summary>
        public static bool Type(string name, string text)
        {
            var target = FindTarget<InputField>(name, g => g.GetComponent<InputField>() != null);
            if (target == null)
                return false;
            var field = target.GetComponent<InputField>();
            field.Select();
            field.text = text;
            return true;
        }

        private static GameObject FindTarget<T>(string name, Func<GameObject, bool> fits)
        {
            var index = 1;
            var hash = name.LastIndexOf('#');
            var path = name;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
                path = name.Substring(0, hash);
            else
                index = 1;
            var matches = Runtime.SceneObjects().Where(g => g.activeInHierarchy && Runtime.Matches(g, path) && fits(g)).ToList();
            if (index < 1 || index > matches.Count)
            {
                Runtime.Print(name + ": no active " + typeof(T).Name + " of that name");
                return null;
            }
            return matches[index - 1];
        }
    }
}
