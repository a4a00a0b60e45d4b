// Stand-in for the BepInEx plug-in loader, which can't be had here: only what DrawPlanet.cs uses.
// The stand-in host (Host.cs) does the loader's part: it creates each class marked BepInPlugin.
using System;

namespace BepInEx
{
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) { }
    }

    public static class Paths
    {
        // The game's folder.
        public static string GameRootPath;
    }
}
