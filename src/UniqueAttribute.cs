/*
 * PropertyAttribute that carries a name, a referenced type and an integer shift that defaults to
 * 0. Unity passes such attributes to a matching PropertyDrawer when it draws the marked field.
 */
using System;
using UnityEngine;

public class UniqueAttribute : PropertyAttribute
{
    public readonly string Name;
    public readonly Type RefType;
    public readonly int Shift;

    public UniqueAttribute(string name, Type type, int shift = 0)
    {
        Name = name;
        RefType = type;
        Shift = shift;
    }
}
