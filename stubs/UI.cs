// Stand-in for Unity's UI, Video and TextMeshPro packages (UnityEngine.UI, UnityEngine.Video, TMPro).
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        [NonSerialized] private Texture _texture;
        public double time;
        /// <summary>Null until the clip is prepared, which takes one frame after the player starts.</summary>
        public Texture texture => _texture;

        private void Update()
        {
            if (_texture == null) _texture = new Texture { name = name + " video" };
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
