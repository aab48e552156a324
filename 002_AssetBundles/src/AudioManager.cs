/*
 * Plays music, ambient loops, sound effects and voice-overs by spawning one player object per
 * sound from a prefab, routing it to a mixer group and tracking it in one shared list. Play
 * methods look up a clip by exact name, first in the asset manager's keep-alive packs and then in
 * registered containers. Before spawning, they fade out the first playing sound the new one
 * replaces, and afterwards they reapply the master volume. Stop, pause and query methods scan the
 * same list, and Update prunes players that are destroyed or report the wasted state. Volume
 * changes go through exposed mixer parameters named after each group plus "Vol", set directly or
 * tweened with DOTween, and starting music ducks the ambient group until the music ends or is
 * killed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// The same name is used to subscribe to the dispatcher in OnEnable and is handed to every
	/// music player in PlayMusic, so a finished track calls OnMusicEnded and brings ambient back
	/// up.
	/// </summary>
	private const string eventOnMusicEnded = "OnMusicEnded";

	public AudioMixerGroup sfxMixerParent;

	public AudioMixerGroup musicMixerParent;

	/// <summary>
	/// Holds the running music fade so FadeMusic and OnDestroy can kill it before another fade
	/// starts; otherwise two tweens would drive the same mixer parameter at once.
	/// </summary>
	public Tweener musicMixerParentTween;

	public AudioMixerGroup ambientMixerParent;

	public AudioMixerGroup masterMixerParent;

	/// <summary>
	/// Pools of child mixer groups, one group per concurrent player of that channel;
	/// getMixerForMusicOrAmbientInFreeMixerSlot hands out the first one no tracked player is using.
	/// </summary>
	public List<AudioMixerGroup> sfxMixers;

	public List<AudioMixerGroup> musicMixers;

	public List<AudioMixerGroup> ambientMixers;

	public GameObject audioSourcePlayerPrefab;

	/// <summary>
	/// Cached singleton found lazily by SharedInstance and IsInitialized, and cleared in OnDestroy
	/// only when it points at this instance.
	/// </summary>
	private static AudioManager Do_internal;

	public static readonly string _busDuck = "9D4UqppoRDt5fFYSCIUjBQsYpZMF7VC/AVM3iKQM8B7qJVPGNr6Py/+0x39kssORnT7Vs";

	/// <summary>
	/// Containers added through RegisterAudioContainer; FindAudioClip searches them only after the
	/// keep-alive packs, so a pack clip wins over a container clip with the same name.
	/// </summary>
	private List<AudioContainer> _audioContainers = new List<AudioContainer>();

	/// <summary>
	/// Every player spawned by the play methods, of every channel; entries leave only in Update,
	/// once their object is destroyed or their state becomes wasted.
	/// </summary>
	private List<AudioSourcePlayer> _freeParallelSlots = new List<AudioSourcePlayer>();

	/// <summary>
	/// Returns true both when a clip was started and when one with the same name is already
	/// playing, and false when gated off, the name is empty or no clip is found.
	/// </summary>
	public bool PlayVoiceOver(string soundName, float fadeInTime = -1f, float fadeInStartVol = -1f)
	{
		// Any of these three account or tuning checks stops playback before any slot is touched.
		if (Account.Instance2.IsTimerExpired() || Account.Instance2.IsCooldownExpired() || !DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.ZeroWeight;
		}
		if (soundName.Length == 0)
		{
			return false;
		}
		int num = 0;
		// An exact-name match that is still playing counts as success, so a repeated request does
		// not restart the line.
		while (num < _freeParallelSlots.Count)
		{
			if (null != _freeParallelSlots[num] && _freeParallelSlots[num].GetSourceName().Equals(soundName) && _freeParallelSlots[num].GetSourceState() == CombatState.playing)
			{
				return true;
			}
			num++;
		}
		int num2 = 0;
		// Only the first playing sfx slot whose name contains "voiceover" is faded out and forgets
		// its clip name, so at most one earlier voice-over is replaced per call.
		while (num2 < _freeParallelSlots.Count)
		{
			if (null != _freeParallelSlots[num2] && _freeParallelSlots[num2].GetSourceType() == AudioChannel.sfx && _freeParallelSlots[num2].GetSourceState() == CombatState.playing && _freeParallelSlots[num2].GetSourceName().Contains("voiceover"))
			{
				if (fadeInTime < 0f)
				{
					_freeParallelSlots[num2].Kill(AppConfig.FullWeight, bForgetClipName: true);
				}
				else
				{
					_freeParallelSlots[num2].Kill(fadeInTime, bForgetClipName: true);
				}
				break;
			}
			num2++;
		}
		// The clip is looked up in the music lists, yet the player below is created on the sfx
		// channel and takes a free sfx mixer group.
		AudioClip audioClip = FindAudioClip(AudioChannel.music, soundName);
		if (null != audioClip)
		{
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.sfx, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.sfx), audioClip, bIsLooping: false, fadeInTime, fadeInStartVol);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			// Each new player is followed by reapplying the stored master level through
			// SetSoundVol.
			RecalculateVolumeForActiveSourcePlayers();
			return true;
		}
		GameUtils.LogWarning2("PlayVoiceOver() file not found:" + soundName);
		return false;
	}

	/// <summary>
	/// An ambient track with the same name that is already playing is left alone; otherwise the
	/// first playing ambient slot fades out over the fade time and the new clip starts looping.
	/// </summary>
	public void PlayAmbient(string soundName, float fadeInTime = -1f)
	{
		if (!DisplayTuning.IsEnabledFlagG())
		{
			return;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.DefaultVolume;
		}
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceName().Equals(soundName) && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				return;
			}
		}
		for (int j = 0; j < _freeParallelSlots.Count; j++)
		{
			if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceType() == AudioChannel.ambient && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
			{
				if (fadeInTime < 0f)
				{
					_freeParallelSlots[j].Kill(AppConfig.MaxVolume);
				}
				else
				{
					_freeParallelSlots[j].Kill(fadeInTime);
				}
				break;
			}
		}
		// When no ambient clip with that name exists, only a warning is logged and any ambient
		// faded out above stays stopped.
		AudioClip audioClip = FindAudioClip(AudioChannel.ambient, soundName);
		if (null != audioClip)
		{
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.ambient, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.ambient), audioClip, bIsLooping: true, fadeInTime);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			RecalculateVolumeForActiveSourcePlayers();
		}
		else
		{
			GameUtils.LogWarning2("PlayAmbient() file not found:" + soundName);
		}
	}

	/// <summary>
	/// Returns true when the track starts or is already playing; a name ending in "forcenoloop"
	/// always plays once, whatever loop says.
	/// </summary>
	public bool PlayMusic(string soundName, bool loop, float fadeInTime, bool markAsDontDestroyOnLoad = false)
	{
		if (!DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (soundName.EndsWith("forcenoloop"))
		{
			loop = false;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.UnitAlpha;
		}
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceName().Equals(soundName) && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				return true;
			}
		}
		// Only the first playing music slot is faded out, so two overlapping tracks leave one
		// still playing after the new one starts.
		for (int j = 0; j < _freeParallelSlots.Count; j++)
		{
			if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceType() == AudioChannel.music && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
			{
				if (fadeInTime < 0f)
				{
					_freeParallelSlots[j].Kill(AppConfig.UnitScale, bForgetClipName: true);
				}
				else
				{
					_freeParallelSlots[j].Kill(fadeInTime, bForgetClipName: true);
				}
				break;
			}
		}
		AudioClip audioClip = FindAudioClip(AudioChannel.music, soundName);
		if (null != audioClip)
		{
			// Ducks the ambient group toward MinDecibels over MaxVolume seconds; ResumeAmbient
			// undoes this, either from the music-ended event or from KillMusic.
			ambientMixerParent.audioMixer.DOSetFloat(ambientMixerParent.name + "Vol", AppConfig.MinDecibels, AppConfig.MaxVolume).SetEase(Ease.InCubic);
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			// Passing the event name lets the player report its end, which reaches OnMusicEnded
			// through the subscription made in OnEnable.
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.music, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.music), audioClip, loop, fadeInTime, -1f, eventOnMusicEnded);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			if (markAsDontDestroyOnLoad)
			{
				// Keeps this track alive across scene loads; unmarked players are destroyed with
				// the scene and then pruned by Update.
				Object.DontDestroyOnLoad(obj);
			}
			RecalculateVolumeForActiveSourcePlayers();
			return true;
		}
		// Retries with every "forcenoloop" removed, for example "themeforcenoloop" becomes
		// "theme", still with loop false; the stripped name no longer ends in the suffix, so the
		// retry cannot recurse again.
		if (soundName.EndsWith("forcenoloop"))
		{
			loop = false;
			GameUtils.LogWarning2("PlayMusic() file not found, but will try to remove forcenoloop at end for " + soundName);
			return PlayMusic(soundName.Replace("forcenoloop", ""), loop, fadeInTime, markAsDontDestroyOnLoad);
		}
		GameUtils.LogWarning2("PlayMusic() file not found:" + soundName);
		return false;
	}

	public void OnMusicEnded()
	{
		ResumeAmbient();
	}

	/// <summary>
	/// Both branches pass forceKillIfPlaying true, so a playing sfx with the same name is stopped
	/// first, and -1 lets the callee use its default fade and start volume.
	/// </summary>
	public bool PlaySfx(string soundName, bool loop = false)
	{
		if (!DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (loop)
		{
			return PlaySfxLooped(soundName, true, -1f, -1f);
		}
		return PlaySfxNoLoop(soundName, true, -1f, -1f);
	}

	/// <summary>
	/// Unlike PlaySfxNoLoop, a sound with this name that is already playing is not restarted and
	/// the call returns false.
	/// </summary>
	public bool PlaySfxOneInstance(string soundName, float fadeInTime = -1f)
	{
		if (Account.Instance2.IsVolumeSilent() || Account.Instance2.IsCooldownExpired() || !DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.ZeroOffset;
		}
		if (soundName.Length == 0)
		{
			return false;
		}
		// SfxPlaying matches the name on any channel, so music or ambient with the same name also
		// blocks this sfx.
		if (SfxPlaying(soundName))
		{
			return false;
		}
		AudioClip audioClip = FindAudioClip(AudioChannel.sfx, soundName);
		if (null != audioClip)
		{
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.sfx, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.sfx), audioClip, bIsLooping: false, fadeInTime);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			RecalculateVolumeForActiveSourcePlayers();
			return true;
		}
		GameUtils.LogWarning2("PlaySfx() file not found:" + soundName);
		return false;
	}

	/// <summary>
	/// With forceKillIfPlaying false, a second copy plays alongside any running one, each on its
	/// own free sfx mixer group.
	/// </summary>
	public bool PlaySfxNoLoop(string soundName, bool forceKillIfPlaying = false, float fadeInTime = -1f, float fadeInStartVol = -1f)
	{
		if (Account.Instance2.IsVolumeSilent() || Account.Instance2.IsCooldownExpired() || !DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.ZeroOffset;
		}
		if (soundName.Length == 0)
		{
			return false;
		}
		if (forceKillIfPlaying)
		{
			KillSfx(soundName);
		}
		AudioClip audioClip = FindAudioClip(AudioChannel.sfx, soundName);
		if (null != audioClip)
		{
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.sfx, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.sfx), audioClip, bIsLooping: false, fadeInTime, fadeInStartVol);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			RecalculateVolumeForActiveSourcePlayers();
			return true;
		}
		GameUtils.LogWarning2("PlaySfx() file not found:" + soundName);
		return false;
	}

	/// <summary>
	/// Differs from PlaySfxNoLoop only in creating the player with looping on, so the sound runs
	/// until KillSfx or a matching kill stops it.
	/// </summary>
	public bool PlaySfxLooped(string soundName, bool forceKillIfPlaying = false, float fadeInTime = -1f, float fadeInStartVol = -1f)
	{
		if (Account.Instance2.IsVolumeSilent() || Account.Instance2.IsCooldownExpired() || !DisplayTuning.IsEnabledFlagG())
		{
			return false;
		}
		if (fadeInTime < 0f)
		{
			fadeInTime = AppConfig.ZeroOffset;
		}
		if (soundName.Length == 0)
		{
			return false;
		}
		if (forceKillIfPlaying)
		{
			KillSfx(soundName);
		}
		AudioClip audioClip = FindAudioClip(AudioChannel.sfx, soundName);
		if (null != audioClip)
		{
			GameObject obj = Object.Instantiate(audioSourcePlayerPrefab);
			obj.GetComponent<AudioSourcePlayer>().Initialize(AudioChannel.sfx, getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel.sfx), audioClip, bIsLooping: true, fadeInTime, fadeInStartVol);
			_freeParallelSlots.Add(obj.GetComponent<AudioSourcePlayer>());
			RecalculateVolumeForActiveSourcePlayers();
			return true;
		}
		GameUtils.LogWarning2("PlaySfx() file not found:" + soundName);
		return false;
	}

	/// <summary>
	/// Matches by exact name on any channel and counts only players in the playing state.
	/// </summary>
	public bool IsPlaying(string soundName)
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceName().Equals(soundName) && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				return true;
			}
		}
		return false;
	}

	public bool SfxPlaying(string soundName)
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceName().Equals(soundName) && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An empty name fades out every playing music slot; a non-empty name fades only the first
	/// playing music slot with that exact name.
	/// </summary>
	public void KillMusic(string soundName, float fadeTime = -1f)
	{
		if (fadeTime < 0f)
		{
			fadeTime = AppConfig.UnitScale;
		}
		if (soundName.Length == 0)
		{
			for (int i = 0; i < _freeParallelSlots.Count; i++)
			{
				if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceType() == AudioChannel.music && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[i].Kill(fadeTime);
				}
			}
		}
		else
		{
			for (int j = 0; j < _freeParallelSlots.Count; j++)
			{
				if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceName().Equals(soundName) && _freeParallelSlots[j].GetSourceType() == AudioChannel.music && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[j].Kill(fadeTime);
					break;
				}
			}
		}
		// Runs even when nothing matched, so calling this always starts raising the ambient group
		// back up.
		ResumeAmbient();
	}

	/// <summary>
	/// Follows the same empty-name-means-all rule as KillMusic but leaves the music and ambient
	/// mixer levels untouched.
	/// </summary>
	public void KillAmbient(string soundName, float fadeTime = -1f)
	{
		if (fadeTime < 0f)
		{
			fadeTime = AppConfig.MaxVolume;
		}
		if (soundName.Length == 0)
		{
			for (int i = 0; i < _freeParallelSlots.Count; i++)
			{
				if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceType() == AudioChannel.ambient && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[i].Kill(fadeTime);
				}
			}
		}
		else
		{
			for (int j = 0; j < _freeParallelSlots.Count; j++)
			{
				if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceName().Equals(soundName) && _freeParallelSlots[j].GetSourceType() == AudioChannel.ambient && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[j].Kill(fadeTime);
					break;
				}
			}
		}
	}

	/// <summary>
	/// With the default fade of ZeroFloat seconds, the play methods' forced kills stop the old copy
	/// immediately before starting the new one.
	/// </summary>
	public void KillSfx(string soundName, float fadeTime = -1f)
	{
		if (fadeTime < 0f)
		{
			fadeTime = AppConfig.ZeroFloat;
		}
		if (soundName.Length == 0)
		{
			for (int i = 0; i < _freeParallelSlots.Count; i++)
			{
				if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceType() == AudioChannel.sfx && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[i].Kill(fadeTime);
				}
			}
		}
		else
		{
			for (int j = 0; j < _freeParallelSlots.Count; j++)
			{
				if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceName().Equals(soundName) && _freeParallelSlots[j].GetSourceType() == AudioChannel.sfx && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[j].Kill(fadeTime);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The empty-name sweep stops only sfx slots whose names contain "voiceover", while a named
	/// call matches any playing sfx slot with that exact name.
	/// </summary>
	public void KillVoiceOver(string soundName, float fadeTime = -1f)
	{
		if (fadeTime < 0f)
		{
			fadeTime = AppConfig.FullWeight;
		}
		if (soundName.Length == 0)
		{
			for (int i = 0; i < _freeParallelSlots.Count; i++)
			{
				if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceType() == AudioChannel.sfx && _freeParallelSlots[i].GetSourceState() == CombatState.playing && _freeParallelSlots[i].GetSourceName().Contains("voiceover"))
				{
					_freeParallelSlots[i].Kill(fadeTime);
				}
			}
		}
		else
		{
			for (int j = 0; j < _freeParallelSlots.Count; j++)
			{
				if (null != _freeParallelSlots[j] && _freeParallelSlots[j].GetSourceName().Equals(soundName) && _freeParallelSlots[j].GetSourceType() == AudioChannel.sfx && _freeParallelSlots[j].GetSourceState() == CombatState.playing)
				{
					_freeParallelSlots[j].Kill(fadeTime);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only players in the playing state are paused; entries in other states are skipped.
	/// </summary>
	public void PauseAll()
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				_freeParallelSlots[i].Pause();
			}
		}
	}

	/// <summary>
	/// Resume is sent only to players whose state reads as playing, so a player whose Pause changes
	/// that state is not matched here.
	/// </summary>
	public void ResumeAll()
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				_freeParallelSlots[i].Resume();
			}
		}
	}

	public bool AudioSourceTypePlaying(AudioChannel sourceType)
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetSourceType() == sourceType && _freeParallelSlots[i].GetSourceState() == CombatState.playing)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first group of the channel's pool that no tracked player uses; any channel other
	/// than ambient or music draws from the sfx pool.
	/// </summary>
	private UnityEngine.Audio.AudioMixerGroup getMixerForMusicOrAmbientInFreeMixerSlot(AudioChannel sourceType)
	{
		if (sourceType == AudioChannel.ambient)
		{
			int num = 0;
			while (num < ambientMixers.Count)
			{
				if (!mixerIsInUse(ambientMixers[num]))
				{
					return ambientMixers[num];
				}
				num++;
			}
			GameUtils.LogError2("No free mixer found for ambient! Critical!");
			// When every group is taken, the first one is shared and an error logged; an empty
			// pool makes this index throw ArgumentOutOfRangeException.
			return ambientMixers[0];
		}
		if (sourceType == AudioChannel.music)
		{
			int num2 = 0;
			while (num2 < musicMixers.Count)
			{
				if (!mixerIsInUse(musicMixers[num2]))
				{
					return musicMixers[num2];
				}
				num2++;
			}
			GameUtils.LogError2("No free mixer found for music! Critical!");
			return musicMixers[0];
		}
		int num3 = 0;
		while (num3 < sfxMixers.Count)
		{
			if (!mixerIsInUse(sfxMixers[num3]))
			{
				return sfxMixers[num3];
			}
			num3++;
		}
		GameUtils.LogError2("No free mixer found for sfx! Critical!");
		return sfxMixers[0];
	}

	/// <summary>
	/// Counts every tracked player regardless of state, so a wasted player keeps its group busy
	/// until the next Update removes it.
	/// </summary>
	private bool mixerIsInUse(UnityEngine.Audio.AudioMixerGroup checkMixer)
	{
		for (int i = 0; i < _freeParallelSlots.Count; i++)
		{
			if (null != _freeParallelSlots[i] && _freeParallelSlots[i].GetMixerGroup() == checkMixer)
			{
				return true;
			}
		}
		return false;
	}

	public void ResumeAmbient()
	{
		// Raises the ambient group parameter to MinVolume over DefaultVolume seconds with an
		// ease-out, reversing the duck that PlayMusic starts.
		ambientMixerParent.audioMixer.DOSetFloat(ambientMixerParent.name + "Vol", AppConfig.MinVolume, AppConfig.DefaultVolume).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Returns the first non-null clip whose name equals soundName exactly in the list that matches
	/// the channel, or null when none matches or the channel is none of the three.
	/// </summary>
	private AudioClip FindAudioClip(AudioChannel sourceType, string soundName)
	{
		for (int i = 0; i < AssetsManager.Instance2.keepAlivePackAssets.Count; i++)
		{
			if (null != AssetsManager.Instance2.keepAlivePackAssets[i])
			{
				if (sourceType == AudioChannel.ambient)
				{
					for (int j = 0; j < AssetsManager.Instance2.keepAlivePackAssets[i].ambientList.Count; j++)
					{
						if (null != AssetsManager.Instance2.keepAlivePackAssets[i].ambientList[j] && AssetsManager.Instance2.keepAlivePackAssets[i].ambientList[j].name.Equals(soundName))
						{
							return AssetsManager.Instance2.keepAlivePackAssets[i].ambientList[j];
						}
					}
				}
				else if (sourceType == AudioChannel.music)
				{
					int num = 0;
					while (num < AssetsManager.Instance2.keepAlivePackAssets[i].musicList.Count)
					{
						if (null != AssetsManager.Instance2.keepAlivePackAssets[i].musicList[num] && AssetsManager.Instance2.keepAlivePackAssets[i].musicList[num].name.Equals(soundName))
						{
							return AssetsManager.Instance2.keepAlivePackAssets[i].musicList[num];
						}
						num++;
					}
				}
				else if (sourceType == AudioChannel.sfx)
				{
					for (int k = 0; k < AssetsManager.Instance2.keepAlivePackAssets[i].sfxList.Count; k++)
					{
						if (null != AssetsManager.Instance2.keepAlivePackAssets[i].sfxList[k] && AssetsManager.Instance2.keepAlivePackAssets[i].sfxList[k].name.Equals(soundName))
						{
							return AssetsManager.Instance2.keepAlivePackAssets[i].sfxList[k];
						}
					}
				}
			}
		}
		// Registered containers are searched only after no keep-alive pack held a match.
		int l = 0;
		while (l < _audioContainers.Count)
		{
			if (null != _audioContainers[l])
			{
				if (sourceType == AudioChannel.ambient)
				{
					for (int m = 0; m < _audioContainers[l].ambientList.Count; m++)
					{
						if (null != _audioContainers[l].ambientList[m] && _audioContainers[l].ambientList[m].name.Equals(soundName))
						{
							return _audioContainers[l].ambientList[m];
						}
					}
				}
				else if (sourceType == AudioChannel.music)
				{
					for (int n = 0; n < _audioContainers[l].musicList.Count; n++)
					{
						if (null != _audioContainers[l].musicList[n] && _audioContainers[l].musicList[n].name.Equals(soundName))
						{
							return _audioContainers[l].musicList[n];
						}
					}
				}
				else if (sourceType == AudioChannel.sfx)
				{
					for (int num2 = 0; num2 < _audioContainers[l].sfxList.Count; num2++)
					{
						if (null != _audioContainers[l].sfxList[num2] && _audioContainers[l].sfxList[num2].name.Equals(soundName))
						{
							return _audioContainers[l].sfxList[num2];
						}
					}
				}
			}
			l++;
		}
		return null;
	}

	/// <summary>
	/// True also for clips that live only in keep-alive packs, for which GetContainerForAudioClip
	/// returns null.
	/// </summary>
	public bool AudioClipAvailable(AudioChannel sourceType, string soundName)
	{
		return FindAudioClip(sourceType, soundName) != null;
	}

	/// <summary>
	/// Searches registered containers only, using the same per-channel list and exact-name match as
	/// FindAudioClip, and returns the container rather than the clip.
	/// </summary>
	public AudioContainer GetContainerForAudioClip(AudioChannel sourceType, string soundName)
	{
		for (int i = 0; i < _audioContainers.Count; i++)
		{
			if (null != _audioContainers[i])
			{
				if (sourceType == AudioChannel.ambient)
				{
					for (int j = 0; j < _audioContainers[i].ambientList.Count; j++)
					{
						if (null != _audioContainers[i].ambientList[j] && _audioContainers[i].ambientList[j].name.Equals(soundName))
						{
							return _audioContainers[i];
						}
					}
				}
				else if (sourceType == AudioChannel.music)
				{
					int num = 0;
					while (num < _audioContainers[i].musicList.Count)
					{
						if (null != _audioContainers[i].musicList[num] && _audioContainers[i].musicList[num].name.Equals(soundName))
						{
							return _audioContainers[i];
						}
						num++;
					}
				}
				else if (sourceType == AudioChannel.sfx)
				{
					for (int k = 0; k < _audioContainers[i].sfxList.Count; k++)
					{
						if (null != _audioContainers[i].sfxList[k] && _audioContainers[i].sfxList[k].name.Equals(soundName))
						{
							return _audioContainers[i];
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Duplicate registrations are ignored by reference comparison, so each container appears at
	/// most once.
	/// </summary>
	public void RegisterAudioContainer(AudioContainer newContainer)
	{
		for (int i = 0; i < _audioContainers.Count; i++)
		{
			if (_audioContainers[i] == newContainer)
			{
				return;
			}
		}
		_audioContainers.Add(newContainer);
	}

	/// <summary>
	/// Removes the first entry equal to the container; an unregistered container leaves the list
	/// unchanged.
	/// </summary>
	public void UnregisterAudioContainer(AudioContainer oldContainer)
	{
		for (int i = 0; i < _audioContainers.Count; i++)
		{
			if (_audioContainers[i] == oldContainer)
			{
				_audioContainers.RemoveAt(i);
				break;
			}
		}
	}

	public void FadeMusic(float volumeLevel, float transitionTime)
	{
		// Maps a linear level to decibels along a curve: t is volumeLevel raised to 0.3, so 0
		// gives MinDecibels, 1 gives MinVolume and 0.5 gives t of about 0.81, already 81 percent
		// of the way up.
		float f = Mathf.Lerp(AppConfig.MinDecibels, AppConfig.MinVolume, Mathf.Pow(volumeLevel, 0.3f));
		if (musicMixerParentTween != null)
		{
			musicMixerParentTween.Kill();
			musicMixerParentTween = null;
		}
		// Tweens the music group's parameter rather than setting it, easing in over transitionTime
		// seconds.
		musicMixerParentTween = musicMixerParent.audioMixer.DOSetFloat(musicMixerParent.name + "Vol", f, transitionTime).SetEase(Ease.InCubic);
	}

	/// <summary>
	/// Uses the same 0.3-power curve as FadeMusic but sets the master parameter at once and stores
	/// the linear level through Account.Instance2.SetMasterVolume.
	/// </summary>
	public void SetSoundVol(float inLevel)
	{
		float value = Mathf.Lerp(AppConfig.MinDecibels, AppConfig.MinVolume, Mathf.Pow(inLevel, 0.3f));
		masterMixerParent.audioMixer.SetFloat(masterMixerParent.name + "Vol", value);
		Account.Instance2.SetMasterVolume(inLevel);
	}

	private void RecalculateVolumeForActiveSourcePlayers()
	{
		// Reapplies the level read from Account.Instance2.GetCurrentProgress to the master group;
		// every play method calls this after spawning a player.
		SetSoundVol(Account.Instance2.GetCurrentProgress());
	}

	/// <summary>
	/// Goes through SharedInstance, so when no manager exists this also logs that property's error
	/// before returning false.
	/// </summary>
	public static bool IsAvailable()
	{
		if (null == SharedInstance)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Performs the same scene search as SharedInstance but logs nothing when no manager is found.
	/// </summary>
	public static bool IsInitialized()
	{
		if (null == Do_internal)
		{
			Do_internal = Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
		}
		return Do_internal != null;
	}

	public void ResetAudioSettings()
	{
	}

	public static AudioManager SharedInstance
	{
		get
		{
			// Uses Unity's object truth test, so a destroyed manager counts as missing and
			// triggers a fresh scene search.
			if (!Do_internal)
			{
				Do_internal = Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
				if (!Do_internal)
				{
					GameUtils.LogError2("There needs to be one active AudioManager script on a GameObject in your scene.");
				}
			}
			return Do_internal;
		}
	}

	// Other spellings of SharedInstance used by the callers.
	public static AudioManager GetInstance() { return SharedInstance; }

	public static AudioManager GetDefaultInstance() { return SharedInstance; }

	public static AudioManager GetInstanceChecked() { return SharedInstance; }

	public static AudioManager GetInstanceSafe() { return SharedInstance; }

	public static AudioManager GetInstanceVerified() { return SharedInstance; }

	public static AudioManager GetSnapshotInstance() { return SharedInstance; }

	public static AudioManager ResolveInstance() { return SharedInstance; }

	public bool PlaySfxMode(string soundName, bool loop = false)
	{
		return PlaySfx(soundName, loop);
	}

	public bool PlaySfxOptimized(string soundName, bool loop = false)
	{
		return PlaySfx(soundName, loop);
	}

	/// <summary>
	/// Forwards every argument to PlayMusic unchanged, so the sound plays on the music channel and
	/// ducks ambient.
	/// </summary>
	public bool PlayAmbientUnavailable(string soundName, bool loop, float fadeInTime, bool markAsDontDestroyOnLoad = false)
	{
		return PlayMusic(soundName, loop, fadeInTime, markAsDontDestroyOnLoad);
	}

	public bool PlayMusicTagged(string soundName, bool loop, float fadeInTime, bool markAsDontDestroyOnLoad = false)
	{
		return PlayMusic(soundName, loop, fadeInTime, markAsDontDestroyOnLoad);
	}

	/// <summary>
	/// Starts the looping music track unless it is already playing.
	/// </summary>
	public void PlayMusicIfIdle(string soundName, float fadeInTime = -1f)
	{
		// IsPlaying matches the name on any channel, so an sfx or ambient sound with the same name
		// also stops the music from starting.
		if (!IsPlaying(soundName))
		{
			PlayMusic(soundName, true, fadeInTime);
		}
	}

	public void FadeMusicWithKill(string soundName, float fadeTime = -1f)
	{
		KillMusic(soundName, fadeTime);
	}

	public void NoOpInit()
	{
		ResetAudioSettings();
	}

	private void Awake()
	{
		// Keeps the manager and its tracked list alive across scene loads.
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void OnApplicationQuit()
	{
		// Set before OnDisable runs at quit, so OnDisable can skip the dispatcher during shutdown.
		AppManager.isQuitting = true;
	}

	private void OnDestroy()
	{
		if (musicMixerParentTween != null)
		{
			musicMixerParentTween.Kill();
			musicMixerParentTween = null;
		}
		// Kills any DOTween tweens still targeting the three parent mixers, such as the ambient
		// duck, so none run against a destroyed manager.
		musicMixerParent.audioMixer.DOKill();
		sfxMixerParent.audioMixer.DOKill();
		ambientMixerParent.audioMixer.DOKill();
		if (Do_internal == this)
		{
			Do_internal = null;
		}
	}

	private void Update()
	{
		bool flag;
		// RemoveAt shifts later entries down, so the scan restarts after each removal instead of
		// moving on and skipping the entry that slid into index i; the loop ends after one full
		// pass that removes nothing.
		do
		{
			flag = true;
			for (int i = 0; i < _freeParallelSlots.Count; i++)
			{
				// Unity's null comparison is also true for players destroyed elsewhere, for
				// example by a scene load.
				if (null == _freeParallelSlots[i])
				{
					_freeParallelSlots.RemoveAt(i);
					flag = false;
					break;
				}
				if (_freeParallelSlots[i].GetSourceState() == CombatState.wasted)
				{
					// A wasted player's object is destroyed and its entry dropped in the same
					// pass, which frees its mixer group for mixerIsInUse.
					_freeParallelSlots[i].Destroy();
					_freeParallelSlots.RemoveAt(i);
					flag = false;
					break;
				}
			}
		}
		while (!flag);
	}

	private void OnEnable()
	{
		// Every group must expose a parameter named after the group plus "Vol"; clearing it hands
		// control back to the mixer snapshot and drops any level left by an earlier fade or duck.
		masterMixerParent.audioMixer.ClearFloat(masterMixerParent.name + "Vol");
		ambientMixerParent.audioMixer.ClearFloat(ambientMixerParent.name + "Vol");
		sfxMixerParent.audioMixer.ClearFloat(sfxMixerParent.name + "Vol");
		musicMixerParent.audioMixer.ClearFloat(musicMixerParent.name + "Vol");
		for (int i = 0; i < ambientMixers.Count; i++)
		{
			ambientMixers[i].audioMixer.ClearFloat(ambientMixers[i].name + "Vol");
		}
		for (int j = 0; j < musicMixers.Count; j++)
		{
			musicMixers[j].audioMixer.ClearFloat(musicMixers[j].name + "Vol");
		}
		for (int k = 0; k < sfxMixers.Count; k++)
		{
			sfxMixers[k].audioMixer.ClearFloat(sfxMixers[k].name + "Vol");
		}
		// Subscribing here and unsubscribing in OnDisable pairs the handler with the enabled
		// state, so a disable and re-enable does not register OnMusicEnded twice.
		EventDispatcher.Instance.Subscribe(eventOnMusicEnded, OnMusicEnded);
	}

	private void OnDisable()
	{
		if (AppManager.isQuitting)
		{
			return;
		}
		EventDispatcher.Instance.UnsubscribeC(eventOnMusicEnded, OnMusicEnded);
	}
}
