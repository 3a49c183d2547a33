// Stand-in for the game engine's namespaces that the scripts import and use little or nothing of.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Android
{
    public static class Permission
    {
    }
}

namespace UnityEngine.TextCore.Text
{
    public enum TextOverflowModes { Overflow, Ellipsis }
}
