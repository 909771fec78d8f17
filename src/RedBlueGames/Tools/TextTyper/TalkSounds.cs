/*
 * Plays printSoundEffect through audioSource for each character the linked TextTyper prints, once
 * Start has registered the listener. Each Play call restarts the one source, so a new character
 * cuts off the previous sound.
 */
using UnityEngine;
using RedBlueGames.Tools.TextTyper;

namespace RedBlueGames.Tools.TextTyper
{
    public class TalkSounds : MonoBehaviour
    {
        public AudioClip printSoundEffect;
        public AudioSource audioSource;

        public TextTyper TextTyper;
        public VolumeTuner VolumeTuner;

        private void Start()
        {
            this.TextTyper.CharacterPrinted.AddListener(this.HandleCharacterPrinted);
        }
        public void HandleCharacterPrinted(string printedCharacter)
        {
            // Don't make sounds for spaces. This sounds nicer.
            if (printedCharacter == null ||
                printedCharacter == " " ||
                printedCharacter == "\n")
            {
                return;
            }

            if (this.printSoundEffect != null)
            {
                this.audioSource.clip = printSoundEffect;
                this.audioSource.Play();
            }
        }
    }
}
