/*
 * ScriptableObject asset carrying two strings: a deal name and an id.
 */
using UnityEngine;

[System.Serializable]
public class BaseDealObject : ScriptableObject
{
    public string dealName;
    public string id;

}
