/*
 * Pooled player for one sound. Play subscribes the object to SoundManager's stop, group-state and
 * volume events, fetches the clip, routes the AudioSource into the mixer group named after the
 * sound's group, and starts playback. A non-looping sound waits out its clip, runs the callback
 * and returns to the pool; a looping sound plays until a stop event fades it out. ReleaseObject
 * undoes every subscription, clears the clip, coroutines and tweens, and hands the object back to
 * SoundManager.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace SoundsFramework
{
    public class SoundItemPoolObject : MonoBehaviour
    {
        [Inject] private readonly SoundManager _soundManager;

        public string SoundKey { get; private set; }
        public string SoundTag { get; private set; }
        public SoundGroup SoundGroup { get; private set; }
        public bool DontDestroyOnLoad { get; private set; }

        [SerializeField] AudioSource _audioSource;

        /// <summary>
        /// Base volume from the sound item; the public Volume is expressed relative to it.
        /// </summary>
        private float _volume;

        private Action _callback;

        public float ClipLength
        {
            get
            {
                return _audioSource.clip.length;
            }
        }

        public float Volume
        {
            get
            {
                // Volume is relative to the item's base: with a base of 0.5, setting 1 gives the
                // AudioSource 0.5, and reading it back gives 1.
                return _audioSource.volume / _volume;
            }

            set
            {
                _audioSource.volume = value * _volume;
            }
        }

        public SoundItemPoolObject Play(SoundItem soundItem, SoundGroup soundGroup, string tag, bool isLoop, bool dontDestroyOnLoad, Action callback = null)
        {
            // Subscriptions are added on each Play and removed in ReleaseObject, so a pooled
            // object reacts to events only while it is playing.
            _soundManager.OnStopAllSounds += StopAllSoundsHandler;
            _soundManager.OnStopSoundGroup += StopSoundGroupHandler;
            _soundManager.OnStopSound += StopSoundHandler;
            _soundManager.OnChangeSoundGroupState += ChangeSoundGroupStateHandler;
            _soundManager.OnChangeSoundVolume += ChangeSoundVolumeHandler;

            SoundKey = soundItem.SoundId;
            SoundGroup = soundGroup;
            SoundTag = tag;
            _volume = soundItem.Volume;
            _callback = callback;

            var clip = _soundManager.GetClip(soundItem.SoundId);
            if (clip != null)
            {
                // The mixer group is looked up by the enum name, and the first match is used.
                _audioSource.outputAudioMixerGroup = _soundManager.MasterMixer.FindMatchingGroups(soundGroup.ToString())[0];
                _audioSource.clip = clip;
                _audioSource.loop = isLoop;
                DontDestroyOnLoad = dontDestroyOnLoad;
                // A relative volume of 1 applies the item's base volume to the source.
                Volume = 1f;
                
                if (!isLoop)
                {
                    // Only one-shot sounds get an end timer; looping sounds end only through a
                    // stop event or ReleaseObject.
                    StartCoroutine(EndSound(clip.length));
                }

                _audioSource.Play();
            }
            else
            {
                Debug.LogFormat("Start sound with null clip: {0}", soundItem.SoundId);
                // With no clip, the object goes back to the pool at once, yet Play still returns
                // it to the caller.
                ReleaseObject();
            }
            return this;
        }

        private void Stop(float time)
        {
            // Stopping fades the relative volume to 0 over the given time, or instantly when the
            // time is 0, and only then stops and releases the object.
            ChangeSoundVolume(0f, time, () =>
            {
                _audioSource.Stop();
                ReleaseObject();
            });
        }

        private IEnumerator EndSound(float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            // After the clip's length, the loop waits frame by frame while the source still
            // reports playing, so the callback runs only once playback has ended.
            while (_audioSource.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }

            _callback?.Invoke();
            ReleaseObject();
        }

        public void ReleaseObject()
        {
            _soundManager.OnStopAllSounds -= StopAllSoundsHandler;
            _soundManager.OnStopSoundGroup -= StopSoundGroupHandler;
            _soundManager.OnStopSound -= StopSoundHandler;
            _soundManager.OnChangeSoundGroupState -= ChangeSoundGroupStateHandler;
            _soundManager.OnChangeSoundVolume -= ChangeSoundVolumeHandler;

            _callback = null;
            // Clearing the clip, coroutines and volume tweens leaves the object idle before it goes
            // back to the pool.
            _audioSource.clip = null;
            StopAllCoroutines();
            // Kills tweens targeted at this object, including a pending stop fade, so its
            // completion callback does not run after the object is back in the pool.
            this.DOKill();

            _soundManager.ReleaseSound(this);
        }

        private void StopAllSoundsHandler()
        {
            Stop(0.0f);
        }

        private void StopSoundGroupHandler(SoundGroup soundGroup)
        {
            if (SoundGroup == soundGroup)
            {
                Stop(0.0f);
            }
        }

        private void StopSoundHandler(SoundKeyType keyType, string key, float time)
        {
            // Matches by sound id for key lookups or by tag for tag lookups.
            if(keyType == SoundKeyType.key && key == SoundKey || keyType == SoundKeyType.tag && key == SoundTag)
            {
                Stop(time);
            }
        }

        private void ChangeSoundGroupStateHandler(SoundGroup soundGroup, bool state)
        {
            if (SoundGroup == soundGroup)
            {
                // Turning a group on or off sets the relative volume to 1 or 0 instantly, with no
                // tween.
                Volume = state ? 1f : 0f;
            }
        }

        private void ChangeSoundVolumeHandler(SoundKeyType keyType, string key, float volume, float time)
        {
            // Returns unless the key matches the sound id for key lookups or the tag for tag
            // lookups.
            if ((keyType != SoundKeyType.key || key != SoundKey) && (keyType != SoundKeyType.tag || key != SoundTag))
                return;
            ChangeSoundVolume(volume, time);
        }

        private void ChangeSoundVolume(float volume, float time, Action callback = null)
        {
            // A time of exactly 0 applies the volume and runs the callback synchronously.
            // Otherwise a tween moves Volume to the target over that many seconds and calls the
            // callback when it completes; the tween is targeted at this object so DOKill in
            // ReleaseObject can stop it.
            if (time == 0.0f)
            {
                Volume = volume;
                callback?.Invoke();
            }
            else
            {
                DOTween.To(() => {
                    return Volume;
                }, value => {
                    Volume = value;
                }, volume, time)
                .SetTarget(this)
                .OnComplete(() => {
                    callback?.Invoke();
                });
            }
        }
    }
}
