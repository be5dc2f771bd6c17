/*
 * Keyboard-driven audio check: each frame it looks for key presses and asks the audio system to
 * play a randomly numbered sound id at default or high priority, or a fixed music id.
 */
using Zaltanix.Core.Game.Audio;
using UnityEngine;

public class TestAudioSystem : MonoBehaviour
{
    public AudioSystem audioSystem;

    void Update()
    {
        if (Input.GetKeyDown("a"))
        {
            // Integer Random.Range excludes its upper bound, so the ids are interface1 to
            // interface5.
            int audioNumber = Random.Range(1, 6);
            string audioId = "interface" + audioNumber;
            audioSystem.Play(audioId);
            Debug.Log("Playing low priority sound " + audioId);
        }
        if (Input.GetKeyDown("b"))
        {
            // Range(2, 5) yields 2 to 4, giving sword-unsheathe2 to sword-unsheathe4.
            int audioNumber = Random.Range(2, 5);
            string audioId = "sword-unsheathe" + audioNumber;
            audioSystem.Play(audioId, AudioSystem.EPriority.High);
            Debug.Log("Playing high priority sound " + audioId);
        }
        if (Input.GetKeyDown("m"))
        {
            string audioId = "TestMusic";            
            audioSystem.Play(audioId);
        }
    }
}
