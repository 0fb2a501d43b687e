// Stand-in for Unity's audio output (AudioSource, AudioClip): nothing is heard. A play on an enabled
// source writes the clip's name to the console.
using System;

namespace UnityEngine {
    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;

        public void Play() {
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip audioClip) {
            if (enabled) { Console.WriteLine("Sound: " + audioClip.name); }
        }
    }
}
