/*
 * A command that spawns a new GameObject with an AudioSource at the given position and plays the
 * clip. A one-shot sound destroys itself after the clip's length, and Undo destroys the sound
 * object if it still exists.
 */
using UnityEngine;

namespace Core.Commands
{
    /// <summary>
    /// Проигрывает клип в точке. Разовый звук удаляется, когда клип доиграл; Undo глушит звук.
    /// </summary>
    public class CmdPlaySound : ICommand
    {
        private Vector3 _position;
        private AudioClip _clip;
        private bool _isOneShot;
        private bool _isLoop;
        private bool _is3D;
        private bool _isStereo;

        private AudioSource _source;

        public static ICommand Get(Vector3 position, AudioClip clip, bool isOneShot, bool isLoop, bool is3D, bool isStereo)
        {
            return new CmdPlaySound
            {
                _position = position,
                _clip = clip,
                _isOneShot = isOneShot,
                _isLoop = isLoop,
                _is3D = is3D,
                _isStereo = isStereo
            };
        }

        public void Execute()
        {
            var soundObj = new GameObject("Sound_" + _clip.name);
            soundObj.transform.position = _position;

            _source = soundObj.AddComponent<AudioSource>();
            _source.clip = _clip;
            _source.loop = _isLoop;
            // The sound is fully 3D only when it is 3D and not stereo; any other combination gets
            // a spatialBlend of 0, so its position has no effect on what is heard.
            _source.spatialBlend = _is3D && !_isStereo ? 1f : 0f;
            _source.Play();

            if (_isOneShot)
            {
                // The delay is one pass of the clip, so a sound that is both looping and one-shot
                // stops after its first loop.
                Object.Destroy(soundObj, _clip.length);
            }
        }

        public void Undo()
        {
            // Unity's null check also catches a source already destroyed by the one-shot timer;
            // before Execute the field is still null.
            if (_source != null)
            {
                Object.Destroy(_source.gameObject);
            }
        }
    }
}
