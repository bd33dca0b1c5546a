// Stand-in for Unity, written from the scripts' use (not Unity's code): camera, sprites, animator, UI and text.
// It draws nothing: these hold the values the scripts set, and the host prints them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - Screen.width / 2f) * unitsPerPixel, center.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Material material;
    }

    // A state of the animator: its length in seconds and its events (time, method called on the object's scripts).
    public class AnimationClip : Object
    {
        public readonly float length;
        public readonly (float time, string functionName)[] events;

        public AnimationClip(string name, float length, params (float, string)[] events)
        {
            this.name = name;
            this.length = length;
            this.events = events;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;
        public bool IsName(string name) => this.name == name;
    }

    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip state;
        float time;

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            if (state?.name == stateName) return;
            state = clips.Find(c => c.name == stateName);
            time = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = state?.name, normalizedTime = state == null ? 0 : time / state.length };

        // States loop; an event fires each time the play head passes it.
        internal void Tick()
        {
            if (state == null) return;
            float from = time % state.length;
            time += Time.deltaTime;
            foreach (var (eventTime, functionName) in state.events)
                if (from < eventTime && eventTime <= from + Time.deltaTime)
                    foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) behaviour.Send(functionName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    // SingletonManager imports this namespace and uses nothing from it.
    internal class EventSystem { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1, 1);
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
