// BGM と SE の再生。BGM はループ位置（サンプル数）の間を繰り返し、フェードアウトして次の曲に切り替える
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sound makes one "Sound" object on first use, holding a looping BGM source and four effect
/// sources that share a single volume, either full or muted. Clips are registered under keys with
/// LoadBgm and LoadSe; an unknown key plays nothing, and PlayBgm then leaves the music stopped with
/// NowBgm at "0". _Update has to run every frame: it scales the BGM volume along the fade, starts
/// the next piece when the fade ends, and moves playback back from the loop end.
/// </summary>
public static class Sound
{
	class Bgm
	{
		public AudioClip clip;
		public int loopStart;
		public int loopEnd;
	}

	const int SE_CH = 4;
	static Dictionary<string, Bgm> bgm = new Dictionary<string, Bgm>();
	static Dictionary<string, AudioClip> se = new Dictionary<string, AudioClip>();
	static AudioSource bgmSource;
	static AudioSource[] seSource;
	static Bgm nowBgm;
	static string nextKey = "0";
	static float fadeTime = 0f;
	static float fadeMax = 0f;
	static float volume = 1f;

	public static string NowBgm = "0";   //再生中のBGM（"0" は無音）

	static void Init()
	{
		if (bgmSource != null) return;
		GameObject obj = new GameObject("Sound");
		bgmSource = obj.AddComponent<AudioSource>();
		bgmSource.loop = true;
		seSource = new AudioSource[SE_CH];
		for (int i = 0; i < SE_CH; i++) seSource[i] = obj.AddComponent<AudioSource>();
		fadeMax = 0f;
	}

	public static void LoadBgm(string key, string file, int loopStart, int loopEnd)
	{
		Bgm b = new Bgm();
		b.clip = Resources.Load<AudioClip>(file);
		b.loopStart = loopStart;
		b.loopEnd = loopEnd;
		bgm[key] = b;
	}

	public static void LoadSe(string key, string file)
	{
		se[key] = Resources.Load<AudioClip>(file);
	}

	public static void PlayBgm(string key)
	{
		Init();
		fadeMax = 0f;
		bgmSource.Stop();
		NowBgm = "0";
		if (!bgm.TryGetValue(key, out nowBgm)) return;
		NowBgm = key;
		bgmSource.clip = nowBgm.clip;
		bgmSource.volume = volume;
		bgmSource.timeSamples = 0;
		bgmSource.Play();
	}

	public static void PlaySe(string key, int ch = -1)
	{
		AudioClip clip;
		if (!se.TryGetValue(key, out clip)) return;
		Init();
		// Without a valid channel the first idle source is used; when all four are busy, channel 0
		// is cut off and reused.
		if (ch < 0 || ch >= SE_CH)
		{
			ch = 0;
			for (int i = 0; i < SE_CH; i++)
			{
				if (!seSource[i].isPlaying) { ch = i; break; }
			}
		}
		seSource[ch].clip = clip;
		seSource[ch].volume = volume;
		seSource[ch].Play();
	}

	//今のBGMを time 秒でフェードアウトして nextKey を鳴らす
	public static void StopBgm_Fade(float time, string next)
	{
		Init();
		nextKey = next;
		fadeMax = fadeTime = time;
		// With no fade time or nothing playing there is nothing to fade, so the next piece starts
		// at once.
		if (time <= 0f || !bgmSource.isPlaying) PlayBgm(next);
	}

	public static void VolumeUp()
	{
		volume = 1f;
		SetVolume();
	}

	public static void VolumeDown()
	{
		volume = 0f;
		SetVolume();
	}

	static void SetVolume()
	{
		Init();
		bgmSource.volume = volume;
		for (int i = 0; i < SE_CH; i++) seSource[i].volume = volume;
	}

	public static void _Update()
	{
		if (bgmSource == null) return;
		if (fadeMax > 0f)
		{
			fadeTime -= Time.deltaTime;
			bgmSource.volume = volume * Mathf.Max(0f, fadeTime / fadeMax);
			if (fadeTime <= 0f) PlayBgm(nextKey);
		}
		if (nowBgm != null && nowBgm.loopEnd > nowBgm.loopStart && bgmSource.timeSamples >= nowBgm.loopEnd)
		{
			// e.g. loopStart 1000, loopEnd 5000: at sample 5100 playback moves back by 4000 to
			// 1100, keeping the overshoot.
			bgmSource.timeSamples -= nowBgm.loopEnd - nowBgm.loopStart;
		}
	}
}
