/*
 * Holds the joystick for the map's UI.
 */
using UnityEngine;

public class MapUI : MonoBehaviour
{
    public Joystick joystick;
}
