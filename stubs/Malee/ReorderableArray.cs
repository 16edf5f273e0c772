// Stand-in for Malee's ReorderableArray<T> (outside code, served by no registry): a serializable
// generic list, with nothing of the inspector drawing that the real package adds.
using System.Collections.Generic;

namespace Malee
{
    [System.Serializable]
    public class ReorderableArray<T> : List<T>
    {
    }
}
