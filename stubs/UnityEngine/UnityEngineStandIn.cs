// STAND-IN for the Unity engine (a host program, not rebuilt here): plain versions of the types and
// members that the two 001 scripts use, so they build as Unity would build them and a host
// (examples/UnityHost) can drive them frame by frame. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Object
    {
    }

    public class Component : Object
    {
    }

    public class Behaviour : Component
    {
    }

    /// <summary>The host creates the scripts and calls their messages (Start, Update, OnDestroy, OnRenderImage).</summary>
    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    /// <summary>Frame time, set by the host before each frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Material : Object
    {
    }

    /// <summary>A frame as raw pixels.</summary>
    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
            Pixels = new byte[width * height * 4];
        }

        public byte[] Pixels { get; }
    }

    public static class Graphics
    {
        /// <summary>Copies the source frame into the destination; the material's shader is not run here.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            Array.Copy(source.Pixels, dest.Pixels, Math.Min(source.Pixels.Length, dest.Pixels.Length));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Component
    {
        public float fillAmount { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
