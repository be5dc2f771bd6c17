/*
 * Picks the named sound over the default and returns early when neither is set.
 */
using UnityEngine;

namespace zaltanix.idlecats {
  public class SoundData {

    public static void GameplaySound(GameObject go, string _defaultSound, string _nameSound = "") {
      string sound_effect = string.IsNullOrEmpty(_nameSound) ? _defaultSound : _nameSound;
      if (string.IsNullOrEmpty(sound_effect)) return;
    }
  }
}
