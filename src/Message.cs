/*
 * Holds a success flag and a text message as one plain data pair.
 */
using UnityEngine;

public class Message
{
    public bool success;
    public string message;
}
