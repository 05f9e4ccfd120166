/*
 * Holds colours that other code reads through instance, which Awake sets; the scene can change the
 * defaults.
 */
using UnityEngine;

public class ColorsManager : MonoBehaviour
{
    public static ColorsManager instance;

    public Color coinColor = new Color(1f, 0.8f, 0.1f);
    public Color demonHorn = new Color(0.8f, 0.1f, 0.1f);

    private void Awake()
    {
        instance = this;
    }
}
