// DragonBones runtime stand-in: no rendering; keeps slots (child GameObjects) and their displays, plays animations by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class Point
    {
        public float x;
        public float y;
        public Point() { }
        public Point(float x, float y) { this.x = x; this.y = y; }
    }

    public class AnimationState
    {
        public string name;
        public int playTimes;
        public int currentPlayTimes;
    }

    public class EventObject
    {
        public const string LOOP_COMPLETE = "loopComplete";
        public const string COMPLETE = "complete";

        public string type;
        public Armature armature;
        public AnimationState animationState;
    }

    /// <summary>Clock of the runtime; the stand-in advances animations from UnityArmatureComponent.Update instead.</summary>
    public class WorldClock
    {
    }

    /// <summary>A named slot of an armature. Its display is a child GameObject named after the texture put in it.</summary>
    public class Slot
    {
        public string name;
        public Armature armature;
        public string displayName;
        public object display;
    }

    public class UnitySlot : Slot
    {
        /// <summary>The slot's GameObject, a child of the armature's GameObject named after the slot.</summary>
        public GameObject renderDisplay;
    }

    /// <summary>
    /// The skeleton data is not shipped, so any slot name asked for exists: it is made on first use.
    /// </summary>
    public class Armature
    {
        readonly Dictionary<string, UnitySlot> slots = new Dictionary<string, UnitySlot>();
        internal UnityArmatureComponent proxy;

        public string name;
        public Animation animation;

        public Slot GetSlot(string name)
        {
            if (name == null) return null;
            if (!slots.TryGetValue(name, out var slot))
            {
                var go = new GameObject(name);
                go.transform.SetParent(proxy.transform, false);
                slot = new UnitySlot { name = name, armature = this, renderDisplay = go };
                slots[name] = slot;
            }
            return slot;
        }

        public List<Slot> GetSlots() { return new List<Slot>(slots.Values); }
    }

    /// <summary>Plays by name; each loop lasts LoopSeconds and ends with a loopComplete event.</summary>
    public class Animation
    {
        public const float LoopSeconds = 1f;

        internal UnityArmatureComponent proxy;
        internal float time;

        public string lastAnimationName { get; private set; }
        public AnimationState lastAnimationState { get; private set; }
        public bool isPlaying { get; private set; }

        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            lastAnimationName = animationName ?? lastAnimationName;
            lastAnimationState = new AnimationState { name = lastAnimationName, playTimes = playTimes < 0 ? 0 : playTimes };
            time = 0;
            isPlaying = true;
            return lastAnimationState;
        }

        public void Stop() { isPlaying = false; }

        internal void Advance(float passed)
        {
            if (!isPlaying) return;
            time += passed;
            while (isPlaying && time >= LoopSeconds)
            {
                time -= LoopSeconds;
                var state = lastAnimationState;
                state.currentPlayTimes++;
                proxy.Dispatch(EventObject.LOOP_COMPLETE, state);
                if (state != lastAnimationState) return; // a listener started another animation
                if (state.playTimes > 0 && state.currentPlayTimes >= state.playTimes)
                {
                    isPlaying = false;
                    proxy.Dispatch(EventObject.COMPLETE, state);
                }
            }
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public string armatureName;
        Armature _armature;
        readonly Dictionary<string, List<Action<string, EventObject>>> listeners = new Dictionary<string, List<Action<string, EventObject>>>();

        public Armature armature
        {
            get
            {
                if (_armature == null)
                {
                    _armature = new Armature { name = armatureName, proxy = this };
                    _armature.animation = new Animation { proxy = this };
                }
                return _armature;
            }
        }

        public Animation animation { get { return armature.animation; } }

        public void AddDBEventListener(string type, Action<string, EventObject> listener)
        {
            if (!listeners.TryGetValue(type, out var list)) listeners[type] = list = new List<Action<string, EventObject>>();
            list.Add(listener);
        }

        public void RemoveDBEventListener(string type, Action<string, EventObject> listener)
        {
            if (listeners.TryGetValue(type, out var list)) list.Remove(listener);
        }

        internal void Dispatch(string type, AnimationState state)
        {
            if (!listeners.TryGetValue(type, out var list)) return;
            var evt = new EventObject { type = type, armature = _armature, animationState = state };
            foreach (var l in list.ToArray()) l(type, evt);
        }

        void Update()
        {
            if (_armature != null) _armature.animation.Advance(Time.deltaTime);
        }
    }

    public class UnityFactory
    {
        public static readonly UnityFactory factory = new UnityFactory();

        /// <summary>Puts the texture in the slot: the slot's display child is named after the texture
        /// (or displayName when the texture has no name).</summary>
        public void ReplaceSlotDisplay2(string dragonBonesName, string armatureName, string slotName, string displayName,
            Slot slot, Texture2D texture, Point pivot, Material material = null, bool isUGUI = false)
        {
            var unitySlot = slot as UnitySlot;
            if (unitySlot == null) return;
            string shown = texture != null && !string.IsNullOrEmpty(texture.name) ? texture.name : displayName;
            var go = unitySlot.display as GameObject;
            if (go == null)
            {
                go = new GameObject(shown);
                go.transform.SetParent(unitySlot.renderDisplay.transform, false);
                unitySlot.display = go;
            }
            go.name = shown;
            unitySlot.displayName = shown;
        }
    }
}
