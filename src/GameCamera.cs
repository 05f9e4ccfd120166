/*
 * Publishes this component through instance in Awake, while RequireComponent keeps a Camera on the
 * same object.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;

    private void Awake()
    {
        instance = this;
    }
}
