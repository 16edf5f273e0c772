/*
 * Walks an object graph by reflection, and fills each ReorderableList-typed field that carries a
 * TransferListAttribute with the items of the named field on the same object. TransferLists starts
 * each walk with a new helper, so the visited set is always empty at the start. TraverseObject
 * marks each object as visited before it scans the fields, so shared or cyclic references are
 * handled once. It then recurses into the value of every instance field. Transfer does the copy
 * through the destination type's Clear and Add methods, which it finds by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;

namespace Assets.ReorderableList.Helpers
{
    public class ListSerializationHelper
    {
        /// <summary>
        /// Objects already walked in this pass; the lookup uses each object's own equality, so
        /// values that compare equal are walked only once.
        /// </summary>
        readonly HashSet<object> _visited = new HashSet<object>();

        /// <summary>
        /// The constructor is private, so a walk can start only through TransferLists.
        /// </summary>
        private ListSerializationHelper()
        {
        }

        public static void TransferLists(object obj)
        {
            new ListSerializationHelper().TraverseObject(obj);
        }

        private void TraverseObject(object obj)
        {
            if (obj == null || _visited.Contains(obj))
                return;

            _visited.Add(obj);

            // Fields are keyed by name so that the attribute's source name can be resolved; if two
            // returned fields share a name, ToDictionary throws.
            var fieldInfoDictionary =
                obj.GetType()
                    .GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .ToDictionary(f => f.Name, f => f);

            foreach (var fieldInfo in fieldInfoDictionary.Values)
            {
                if (typeof(ReorderableList).IsAssignableFrom(fieldInfo.FieldType))
                {
                    // Only the first matching attribute with a non-empty source name is used;
                    // attributes with a null or empty name are ignored.
                    var att = fieldInfo.GetCustomAttributes(typeof(TransferListAttribute), true)
                        .OfType<TransferListAttribute>()
                        .FirstOrDefault(t => !String.IsNullOrEmpty(t.SourceListName));
                    if (att != null)
                    {
                        FieldInfo sourceInfo;
                        if (fieldInfoDictionary.TryGetValue(att.SourceListName, out sourceInfo))
                        {
                            Transfer(obj, sourceInfo, fieldInfo, att.ClearFirst);
                        }
                        else
                        {
                            Debug.LogWarning(String.Format("Could not find field '{0}'.", att.SourceListName));
                        }
                    }
                }

                // Recursion happens after any transfer, so a destination list that was just filled
                // is walked along with its new items; a null value stops at the first check.
                var fieldValue = fieldInfo.GetValue(obj);

                TraverseObject(fieldValue);
            }
        }

        static void Transfer(object instance, FieldInfo sourceInfo, FieldInfo destinationInfo, bool clearFirst)
        {
            // The warning does not stop the copy: the runtime value decides at the cast below, and
            // a null or non-enumerable value makes the method return with nothing copied.
            if (!typeof(IEnumerable).IsAssignableFrom(sourceInfo.FieldType))
            {
                Debug.LogWarning(String.Format("Source field '{0}' is not an enumerable type.", sourceInfo.Name));
            }
            var sourceList = sourceInfo.GetValue(instance) as IEnumerable;
            if (sourceList == null)
                return;

            var destinationList = destinationInfo.GetValue(instance);
            if (destinationList == null)
            {
                // A null destination is replaced by a new instance of the declared field type,
                // which needs a public parameterless constructor, and is stored back on the
                // object.
                destinationList = Activator.CreateInstance(destinationInfo.FieldType);
                destinationInfo.SetValue(instance, destinationList);
            }


            if (clearFirst)
            {
                var m = destinationInfo.FieldType.GetMethod("Clear");
                if (m == null)
                    throw new Exception(String.Format("Could not find 'Clear' method in '{0}'.",
                        destinationInfo.FieldType.Name));

                m.Invoke(destinationList, null);
            }

            var add = destinationInfo.FieldType.GetMethod("Add");
            if (add == null)
                throw new Exception(String.Format("Could not find 'Add' method in '{0}'.",
                    destinationInfo.FieldType.Name));

            foreach (var item in sourceList)
                add.Invoke(destinationList, new[] { item });
        }
    }

    /// <summary>
    /// Names a sibling field whose items are copied into the marked field during TransferLists.
    /// ClearFirst defaults to true, which replaces the existing items.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TransferListAttribute : Attribute
    {
        public readonly String SourceListName;
        public bool ClearFirst = true;

        public TransferListAttribute(String sourceListName, bool clearFirst = true)
        {
            SourceListName = sourceListName;
            ClearFirst = clearFirst;
        }
    }
}
