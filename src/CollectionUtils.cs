/*
 * Static helpers that render lists, dictionaries and object arrays as single-line strings for
 * messages and debug output, giving a text form even for null inputs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

namespace Intel.DAL.Services.Job.Impl
{
    public class CollectionUtils
    {
        public static string ListToString(IList coll)
        {
            StringBuilder sb = new StringBuilder();
            if (coll != null)
            {
                sb.Append("[");
                for (int i = 0; i < coll.Count; i++)
                {
                    if (i > 0)
                        sb.Append(", ");

                    // Null elements print as "null", so a list of 1 and null renders as "[1,
                    // null]"; an empty list gives "[]".
                    if (coll[i] == null)
                        sb.Append("null");
                    else
                        sb.Append(coll[i].ToString());
                }
                sb.Append("]");
            }
            else
            {
                sb.Insert(0, "null");
            }
            return sb.ToString();
        }

        public static string DictionaryToString(IDictionary dict)
        {
            StringBuilder sb = new StringBuilder();
            if (dict != null)
            {
                sb.Append("{");
                int j = 0;
                foreach (DictionaryEntry entry in dict)
                {
                    if (j > 0)
                        sb.Append(", ");

                    // Entries follow the dictionary's own enumeration order, and a null value
                    // prints as "(null)", for example "{a=1, b=(null)}".
                    sb.AppendFormat("{0}={1}", entry.Key.ToString(), entry.Value == null ? "(null)" : entry.Value.ToString());
                    j++;
                }
                sb.Append("}");
            }
            else
            {
                sb.Insert(0, "null");
            }
            return sb.ToString();
        }

        public static string ObjectArrayToString(object[] array)
        {
            // Unlike the other helpers, the output has no brackets, and a null array yields an
            // empty string rather than "null".
            StringBuilder sb = new StringBuilder();
            if (array != null)
            {
                foreach (object e in array)
                {
                    sb.Append(string.Format("{0}, ", e));
                }

                if (array.Length > 0)
                {
                    // Every element is followed by ", ", so the last comma is the one appended
                    // after the final element; removing it and its space turns "1, 2, " into "1,
                    // 2". A null element prints as empty text.
                    sb.Remove(sb.ToString().LastIndexOf(','), 2);
                }
            }
            return sb.ToString();
        }
    }
}
