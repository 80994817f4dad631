// Stands in for Unity's animator, particles, sound, UI slider and TextMeshPro text: each does what
// the scripts read back, and writes to the log what a screen or a speaker would show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    // A state is named by the scene; when its clip of length seconds has ended, it takes the first of
    // its transitions whose trigger is set or bool is true, or else goes to next.
    public class AnimatorState
    {
        public string name;
        public float length;
        public string next;
        public Action onEnter;
        public StateMachineBehaviour[] behaviours = { };
        public List<(string parameter, string state)> transitions = new();
    }

    public class Animator : Component
    {
        public List<AnimatorState> states = new();
        AnimatorState current;
        float stateTime;
        readonly Dictionary<string, bool> bools = new();
        readonly HashSet<string> triggers = new();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Engine.Print($"{gameObject.name} trigger {name}");
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            Engine.Print($"{gameObject.name} {name} {value}");
        }

        public bool GetBool(string name) => bools.GetValueOrDefault(name);

        void Update()
        {
            stateTime += Time.deltaTime;
            if (current == null)
            {
                if (states.Count > 0) Enter(states[0].name);
                return;
            }
            if (stateTime < current.length) return;
            foreach (var (parameter, state) in current.transitions)
            {
                if (triggers.Remove(parameter) || GetBool(parameter))
                {
                    Enter(state);
                    return;
                }
            }
            if (current.next != null) Enter(current.next);
        }

        void Enter(string name)
        {
            current = states.Find(s => s.name == name);
            stateTime = 0;
            Engine.Print($"{gameObject.name} state {name}");
            current.onEnter?.Invoke();
            // OnStateEnter gets an empty state info and layer 0, unlike Unity, which passes the
            // entered state's info and its layer.
            foreach (var b in current.behaviours) b.OnStateEnter(this, default, 0);
        }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ParticleSystem : Component
    {
        float speed = 1;

        public MainModule main => new() { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;

            public float simulationSpeed
            {
                get => system.speed;
                set
                {
                    system.speed = value;
                    Engine.Print($"{system.name} speed {value}");
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        float playingUntil;

        public bool isPlaying => Time.time < playingUntil;

        public void Play()
        {
            playingUntil = Time.time + clip.length;
            Engine.Print($"sound {clip.name}");
        }

        public void PlayOneShot(AudioClip clip) => Engine.Print($"sound {clip.name}");
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float shown;

        public float value
        {
            get => shown;
            // The value is not clamped, unlike Unity's Slider, which keeps it between minValue and
            // maxValue (0 and 1 by default).
            set
            {
                if (shown != value) Engine.Print($"{name} value {value}");
                shown = value;
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : Component
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                shown = value;
                Engine.Print($"{name} text {value}");
            }
        }
    }
}
