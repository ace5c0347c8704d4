/*
 * Plays audio through an AudioSource and deactivates its own GameObject once a started sound is no
 * longer playing. Play and PlayOneShot set a flag that Update checks, and Reset stops the source
 * and clears the flag so the object stays active. While paused, Update skips the check, because a
 * paused source reports that it is not playing.
 */
using UnityEngine;

namespace SYDENOR
{
    [RequireComponent(typeof(AudioSource))]
    public class SFX : MonoBehaviour
    {
        public AudioSource _audioSource;

        bool _playFlag;
        bool _pauseFlag;

        public void PlayOneShot(AudioClip clip, float volomn)
        {
            _audioSource.PlayOneShot(clip, volomn);
            _playFlag = true;
        }

        public void Play()
        {
            _audioSource.Play();
            _playFlag = true;
        }

        public void Play(AudioClip clip)
        {
            _audioSource.clip = clip;
            Play();
        }

        /// <summary>
        /// The volume is set on the source and stays for later plays.
        /// </summary>
        public void Play(AudioClip clip, float volume)
        {
            _audioSource.clip = clip;
            _audioSource.volume = volume;
            Play();
        }

        public void SetPause(bool pause)
        {
            _pauseFlag = pause;
            if ( _pauseFlag )
            {
                _audioSource.Pause();
            }
            else
            {
                _audioSource.UnPause();
            }
        }

        public void Reset()
        {
            _audioSource.Stop();
            _playFlag = false;
        }

        void Update()
        {
            if ( _pauseFlag )
                return;

            if ( _playFlag )
            {
                if ( !_audioSource.isPlaying )
                {
                    destroySFX();
                }
            }
        }

        void destroySFX()
        {
            _playFlag = false;
            gameObject.SetActive(false);
        }
    }
}
