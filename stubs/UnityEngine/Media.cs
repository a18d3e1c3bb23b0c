// Stand-in for the Unity engine: animators, sprites, sound, materials and the UI's images and texts.
// There is no art or sound here: triggers and sounds are shown as lines on the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Enabling it plays its animation.
        public override bool enabled
        {
            get { return base.enabled; }
            set
            {
                if (value && !base.enabled)
                {
                    Host.Show(gameObject.name + " animator: plays");
                }
                base.enabled = value;
            }
        }

        public void SetTrigger(string name)
        {
            Host.Show(gameObject.name + " animator: " + name);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public bool flipX;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Host.Show("sound (" + gameObject.name + "): " + clip.name);
        }
    }

    // A named blank placeholder.
    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;

        // Kept between 0 and 1.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0, 1); }
        }
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    // Only here so that the namespace exists.
    public static class SceneManager
    {
    }
}
