/*
 * Declares a serializable element type and a component that holds it in plain lists, a string list
 * and a ReorderableArray subclass marked with the Reorderable attribute.
 */
using System.Collections.Generic;
using Malee;
using UnityEngine;
using UnityEngine.UI;
using Assets.ReorderableList;


[System.Serializable]
public class ExampleChild
{
    public string name;
    public float value;
    public enum ExampleEnum
    {
        EnumValue1,
        EnumValue2,
        EnumValue3
    }
    public ExampleEnum myEnum;
	public LayerMask layerMask;
}


public class Example : MonoBehaviour 
{
    public List<ExampleChild> list1;

    /// <summary>
    /// The named argument runs after the parameterless constructor, so add, remove and drag stay
    /// enabled and each element label is built from its layerMask field.
    /// </summary>
    [Reorderable(elementNameProperty="layerMask")]
    public ExampleChildList list2;

    [System.Serializable]
    public class ExampleChildList : ReorderableArray<ExampleChild> {}

    public List<ExampleChild> list3;

    public List<string> strings;
}
