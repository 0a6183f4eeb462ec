// Stand-in for Unity's UnityEngine API: AudioSource and AudioClip (nothing is heard; playback only keeps time).
using System;

namespace UnityEngine
{
	/// <summary>A sound's data: its length comes from a WAV header when there is one, else one second.</summary>
	public sealed class AudioClip : Object
	{
		internal AudioClip(string name, float length)
		{
			this.name = name;
			frequency = 44100;
			samples = (int)(length * frequency);
		}

		internal int frequency { get; private set; }
		public int samples { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		internal static AudioClip FromFile(string name, byte[] data)
		{
			AudioClip clip = new AudioClip(name, 1f);
			// RIFF....WAVE chunks: "fmt " gives the rate, "data" the size.
			if (data != null && data.Length > 12 && data[0] == 'R' && data[1] == 'I' && data[8] == 'W')
			{
				int rate = 0, byteRate = 0, at = 12;
				while (at + 8 <= data.Length)
				{
					string id = System.Text.Encoding.ASCII.GetString(data, at, 4);
					int size = BitConverter.ToInt32(data, at + 4);
					if (id == "fmt " && at + 16 <= data.Length) { rate = BitConverter.ToInt32(data, at + 12); byteRate = BitConverter.ToInt32(data, at + 16); }
					if (id == "data" && rate > 0 && byteRate > 0) { clip.frequency = rate; clip.samples = (int)((long)size * rate / byteRate); break; }
					at += 8 + Math.Max(size, 0) + (size & 1);
				}
			}
			return clip;
		}
	}

	/// <summary>Plays by the clock: isPlaying stays true for the clip's length (always while looping).</summary>
	public sealed class AudioSource : Behaviour
	{
		float m_StartedAt;
		float m_PausedAt = -1f;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_PausedAt >= 0f || clip == null) return false;
				if (!loop && Time.time - m_StartedAt >= clip.length) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			if (m_PausedAt >= 0f && m_Playing) m_StartedAt += Time.time - m_PausedAt;
			else m_StartedAt = Time.time;
			m_PausedAt = -1f;
			m_Playing = true;
		}

		public void Pause()
		{
			if (m_Playing && m_PausedAt < 0f) m_PausedAt = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
			m_PausedAt = -1f;
		}
	}
}
