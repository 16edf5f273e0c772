/*
 * Defines a PropertyAttribute that carries inspector options for a reorderable list field: whether
 * adding, removing and dragging are allowed, which element property supplies each label, and an
 * icon resource path. Every shorter constructor forwards to the full one with all three switches
 * on, so only that constructor assigns the fields.
 */
using System;
using UnityEngine;

namespace Malee
{
/// <summary>
/// Attribute used to make a List<> or array serializable, and adds features such as (tooltip, drag-drop, and add/remove in inspector.
/// You can also provide a custom name for each element in the list using <paramref name="elementNameProperty" />.
/// </summary>
public class ReorderableAttribute : PropertyAttribute
{
	/// <summary>
	/// Allow adding items to the list.
	/// </summary>
	public bool add;


	/// <summary>
	/// Allow removing items from the list.
	/// </summary>
	public bool remove;

	/// <summary>
	/// Allow dragging list placing items into the list.
	/// </summary>
	public bool draggable;

	/// <summary>
	/// The name of a property to look up on array elements for a custom display name. 
	/// If found and it can be converted to a String, the element display name will be changed 
	/// from `Element #` to `Element # <value>`.
	/// </summary>
	public string elementNameProperty;

	/// <summary>
	/// Resource path to an icon to use in the label.
	/// </summary>
	public string elementIconPath;

	/// <summary>
	/// Chains through the single-string overload, so the result has all three switches on and no
	/// name property or icon, which gives default labels.
	/// </summary>
	public ReorderableAttribute() : this(null)
	{
	}

	/// <summary>
  	/// Creates a reorderable list with option to specify the display
  	/// name that appears on an element label. If name is null or unable
  	/// to be generated, the default `Element #` will be used.
  	/// </summary>
  	public ReorderableAttribute(string elementNameProperty) 
  		: this(true, true, true, elementNameProperty, null)
  	{
  	}	

	/// <summary>
  	/// Creates a reorderable list with option to specify the display
  	/// name and an inline icon that appears on an element label. 
  	/// If name is null or unable to be generated, the default `Element #` 
  	/// will be used. If the element icon can not be found, the property icon
  	/// will be displayed next to the list item.
  	/// </summary>
  	public ReorderableAttribute(string elementNameProperty, string elementIconPath) 
  		: this(true, true, true, elementNameProperty, elementIconPath)
  	{
  	}	

	/// <summary>
  	/// Creates a reorderable list with option to specify individual features
  	/// and shortcut methods.
  	/// </summary>
  	public ReorderableAttribute(bool add, bool remove, bool draggable, string elementNameProperty = null, string elementIconPath = null)
	{
		// The fields are public, so named arguments in an attribute usage overwrite them after
		// this body runs. For example, Reorderable(elementNameProperty="layerMask") first stores
		// null here and then sets the name to "layerMask".
		this.add = add;
		this.remove = remove;
		this.draggable = draggable;
		this.elementNameProperty = elementNameProperty;
		this.elementIconPath = elementIconPath;
	}
}
}
