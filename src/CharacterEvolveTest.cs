/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class CharacterEvolveTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
