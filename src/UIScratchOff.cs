/*
 * A MonoBehaviour with no members, adding no behaviour to its GameObject.
 */
using UnityEngine;

public class UIScratchOff : MonoBehaviour
{
}
