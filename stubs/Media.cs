// Stand-in for Unity's audio, animation and UI components, not the engine: silent clips with a
// length, sources that keep their settings and whether they play, an animation that records the
// clip it plays, and plain UI values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class AudioClip : Object {
    public float length { get; private set; }

    public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) {
      return new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
  }

  public enum AudioRolloffMode { Logarithmic, Linear, Custom }

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1f;
    public bool loop, mute, playOnAwake = true;
    public AudioRolloffMode rolloffMode;
    float startTime = -1f;

    /// <summary>From Play until Stop, or until the clip's length has passed when not looping.</summary>
    public bool isPlaying { get { return startTime >= 0f && clip != null && (loop || Time.time - startTime < clip.length); } }
    public void Play () { startTime = Time.time; }
    public void Stop () { startTime = -1f; }
  }

  public class AnimationClip : Object {
    public float length = 1f;
  }

  public class AnimationState {
    public string name;
    public float speed = 1f;
    internal AnimationClip clip;
  }

  /// <summary>Enumerates its states in the order the clips were added.</summary>
  public class Animation : Behaviour, IEnumerable {
    List<AnimationState> states = new List<AnimationState>();
    string playing;

    public void AddClip (AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }
    public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
    public AnimationClip GetClip (string name) { return this[name].clip; }
    public void CrossFade (string animation) { playing = animation; }
    public bool IsPlaying (string name) { return playing == name; }
    public IEnumerator GetEnumerator () { return states.GetEnumerator(); }
  }
}

namespace UnityEngine.UI {
  public class Slider : Behaviour {
    public float minValue, maxValue = 1f;
    float current;
    public float value { get { return current; } set { current = Math.Clamp(value, minValue, maxValue); } }
  }

  public class Image : Behaviour {}

  public class Text : Behaviour {
    public string text;
  }
}
