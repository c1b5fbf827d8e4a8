// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip (nothing is heard; the source keeps what it plays).
namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
		// Host: a clip of the given length in seconds.
		public AudioClip (string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool mute, loop;
		public float pitch = 1, volume = 1;
		// Host: the clip last started, and when it starts or started (Time.time).
		public AudioClip lastPlayed;
		public float playStart;
		bool playing, oneShot;

		public bool isPlaying {
			get {
				if (!playing || lastPlayed == null) return false;
				return (loop && !oneShot) || Time.time < playStart + lastPlayed.length;
			}
		}
		void Begin (AudioClip c, float delay, bool shot) {
			if (c == null) return;
			lastPlayed = c; playStart = Time.time + delay; playing = true; oneShot = shot;
		}
		public void Play () { Begin (clip, 0, false); }
		public void PlayDelayed (float delay) { Begin (clip, delay, false); }
		public void PlayOneShot (AudioClip clip, float volumeScale = 1) { Begin (clip, 0, true); }
		public void Stop () { playing = false; }
	}
}
