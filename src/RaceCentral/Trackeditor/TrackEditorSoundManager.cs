/*
 * Plays the track editor's turn, add and erase sounds through the shared SoundManager, each only
 * while sound effects are enabled. Callers reach it through the static instance, which is found in
 * the scene on first use.
 */
using UnityEngine;

namespace RaceCentral.Trackeditor
{
    /// <summary>
    /// The track editor's sounds: turning, adding and erasing a piece.
    /// </summary>
    public class TrackEditorSoundManager : SoundManager
    {
        private static TrackEditorSoundManager _instance;
        public new static TrackEditorSoundManager instance
        {
            get
            {
                // Found once and then cached; if no such object exists the property returns null
                // and searches again on the next call.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrackEditorSoundManager>();
                }
                return _instance;
            }
        }

        public FMODAsset TurnAsset;
        public FMODAsset AddAsset;
        public FMODAsset EraseAsset;

        void Start()
        {
            // Unity calls only this Start, so the base setup runs through this explicit call.
            base.Start();
        }

        public void PlayTurnFX()
        {
            if (SFXEnabled)
                PlayOneShot(TurnAsset);
        }

        public void PlayAddFX()
        {
            if (SFXEnabled)
                PlayOneShot(AddAsset);
        }

        public void PlayEraseFX()
        {
            if (SFXEnabled)
                PlayOneShot(EraseAsset);
        }
    }
}
