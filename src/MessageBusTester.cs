/*
 * Empty Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;
using Zaltanix.Kernel;
using Zaltanix.Messaging;

public class MessageBusTester : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
