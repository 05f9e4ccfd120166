using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One trait of a customer: the pool it is chosen from, how a choice changes the character, and the
/// chosen value (an index, or null when removed).
/// </summary>
[System.Serializable]
public class CharacterAttribute
{
    public enum ChangeType { List, OnlyColor, OnlyObject, OnlyMaterial }

    public ChangeType changerType;
    public IList values;
    public object attributeValue;
    public int defaultIndex;
    public int salt;

    public CharacterAttribute linkedAttribute;
    public string affectedTag;
    public Transform meshSlot;
    public List<Level.ProcedureType> procedures;

    public bool colorEditable;
    public bool classFabric;
}
