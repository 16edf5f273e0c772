/*
 * The non-generic base that ListSerializationHelper tests fields against, with the generic list
 * Of<T> that each ListOf... class fixes to one element type, and the Adaptor that ListExtensions.As
 * wraps around a List<T>.
 */
using System.Collections;
using System.Collections.Generic;

namespace Assets.ReorderableList
{
    public abstract class ReorderableList
    {
        [System.Serializable]
        public class Of<T> : ReorderableList, IEnumerable<T>
        {
            public List<T> items = new List<T>();

            public void Clear()
            {
                items.Clear();
            }

            public void Add(T item)
            {
                items.Add(item);
            }

            public IEnumerator<T> GetEnumerator()
            {
                return items.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Keeps the list that it wraps.
            /// </summary>
            public class Adaptor
            {
                public readonly List<T> List;

                public Adaptor(List<T> list)
                {
                    List = list;
                }
            }
        }
    }
}
