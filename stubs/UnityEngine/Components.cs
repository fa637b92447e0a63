// Stand-in for the Unity engine, not Unity: the built-in components and assets that the game calls, without rendering.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Rect pixelRect = new Rect(0f, 0f, 640f, 480f);
        public float orthographicSize = 5f;

        // The active camera tagged MainCamera
        public static Camera main
        {
            get
            {
                GameObject gameObject = GameObject.all.Find(o => o.tag == "MainCamera" && o.live && o.activeInHierarchy && o.GetComponent<Camera>() != null);
                return gameObject != null ? gameObject.GetComponent<Camera>() : null;
            }
        }

        // Orthographic: orthographicSize world units from the centre to the top of pixelRect
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            // This ignores the camera's rotation and projection mode and always maps as if
            // orthographic, whereas Unity's WorldToScreenPoint uses the camera's full view and
            // projection.
            float pixelsPerUnit = pixelRect.height / (2f * orthographicSize);
            return new Vector3(pixelRect.x + pixelRect.width * 0.5f + offset.x * pixelsPerUnit, pixelRect.y + pixelRect.height * 0.5f + offset.y * pixelsPerUnit, offset.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool enabled = true;
    }

    public sealed class BoxCollider2D : Behaviour
    {
        public bool isTrigger;
    }

    public sealed class Texture2D : Object
    {
        private readonly Color[] pixels_;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels_ = new Color[width * height];
        }

        // Row by row from the bottom left, as in Unity
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(pixels_, (y + j) * width + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, pixels_, (y + j) * width + x, blockWidth);
            }
        }

        // Uploads to the graphics card in Unity; nothing to do here
        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored here, while Unity keeps it as the sprite's pivot.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    // Only straight lines between two keys
    public sealed class AnimationCurve
    {
        private float startTime_;
        private float startValue_;
        private float endTime_;
        private float endValue_;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { startTime_ = timeStart, startValue_ = valueStart, endTime_ = timeEnd, endValue_ = valueEnd };
        }

        public float Evaluate(float time)
        {
            float progress = Mathf.Clamp01((time - startTime_) / (endTime_ - startTime_));
            return startValue_ + (endValue_ - startValue_) * progress;
        }
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name is kept here; Unity makes a clip with the given samples, channels and
            // frequency.
            return new AudioClip { name = name };
        }
    }

    // Playing prints what plays
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            Console.WriteLine("[music] " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[sound] " + oneShot.name);
        }
    }
}
