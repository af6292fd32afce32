// Stand-in for BepInEx: the plug-in attribute and base class.
namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string GUID, string Name, string Version) : Attribute { public string GUID = GUID, Name = Name, Version = Version; }
public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }
