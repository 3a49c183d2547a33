/*
 * Plain holder for a single integer time value, with no behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Timer
{
    public int time;
}
