/*
 * Declares concrete, serializable subclasses of ReorderableList.Of<T> for a fixed set of element
 * types. These include primitives and strings, Unity objects and components, value structs such as
 * vectors, colors and rects, and further types such as chars, curves, bounds, gradients and
 * quaternions. No class adds members; each only fixes T, which gives fields a non-generic type to
 * declare.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.ReorderableList
{
    #region Primitives

    [System.Serializable]
    public class ListOfInt : ReorderableList.Of<int>
    {
    }

    [System.Serializable]
    public class ListOfBool : ReorderableList.Of<bool>
    {
    }

    [System.Serializable]
    public class ListOfFloat : ReorderableList.Of<float>
    {
    }

    [System.Serializable]
    public class ListOfString : ReorderableList.Of<string>
    {
    }

    /// <summary>
    /// With UnityEngine imported and System not imported, Object here is UnityEngine.Object, so
    /// this list holds Unity object references rather than arbitrary values.
    /// </summary>
    [System.Serializable]
    public class ListOfObject : ReorderableList.Of<Object>
    {
    }

    #endregion

    #region UnityType List Instances

    [System.Serializable]
    public class ListOfGameObject : ReorderableList.Of<GameObject>
    {
    }

    [System.Serializable]
    public class ListOfMonoBehaviour : ReorderableList.Of<MonoBehaviour>
    {
    }

    [System.Serializable]
    public class ListOfColor : ReorderableList.Of<Color>
    {
    }

    [System.Serializable]
    public class ListOfLayerMas : ReorderableList.Of<LayerMask>
    {
    }

    [System.Serializable]
    public class ListOfVector2 : ReorderableList.Of<Vector2>
    {
    }

    [System.Serializable]
    public class ListOfVector3 : ReorderableList.Of<Vector3>
    {
    }

    [System.Serializable]
    public class ListOfVector4 : ReorderableList.Of<Vector4>
    {
    }

    [System.Serializable]
    public class ListOfRect : ReorderableList.Of<Rect>
    {
    }


    #endregion

    #region New Types

    /// <summary>
    /// Sits with the added types; like the rest, it only fixes the element type.
    /// </summary>
    [System.Serializable]
    public class ListOfChar : ReorderableList.Of<char>
    {
    }


    [System.Serializable]
    public class ListOfAnimationCurve : ReorderableList.Of<AnimationCurve>
    {
    }

    [System.Serializable]
    public class ListOfBounds : ReorderableList.Of<Bounds>
    {
    }


    [System.Serializable]
    public class ListOfGradient : ReorderableList.Of<Gradient>
    {
    }

    [System.Serializable]
    public class ListOfQuaternion : ReorderableList.Of<Quaternion>
    {
    }

    #endregion
}
