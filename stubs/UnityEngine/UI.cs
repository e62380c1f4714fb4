// Stand-in for the Unity engine, not Unity itself: sound, camera, shader, canvas and the UI
// components, holding what the game sets; sounds and the camera's shader are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        /// <summary>
        /// Play only sets isPlaying and prints the object's name; unlike Unity, where isPlaying
        /// turns false once the clip ends, nothing here ever resets it.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + gameObject.name);
        }
    }

    public class Shader : Object { }

    public class Camera : Behaviour
    {
        public Shader replacementShader;
        public string replacementTag;

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
            Console.WriteLine("camera: " + shader.name + " shader for tag " + replacementTag);
        }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Copied() => onClick = new ButtonClickedEvent { calls = onClick.calls.ToList() };

        public class ButtonClickedEvent
        {
            internal List<Action> calls = new List<Action>();
            public void AddListener(Action call) => calls.Add(call);
            public void RemoveListener(Action call) => calls.Remove(call);
            public void Invoke() => calls.ToList().ForEach(call => call());
        }
    }
}
