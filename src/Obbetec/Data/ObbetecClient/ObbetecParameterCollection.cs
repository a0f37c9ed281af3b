/*
 * Keeps the driver's parameters in an ArrayList and exposes them through the DbParameterCollection
 * contract. The base class's protected GetParameter and SetParameter hooks route to the typed
 * indexers. Lookups by name go through IndexOf(string), a linear scan that returns the first
 * match. Add(ObbetecParameter) names an unnamed parameter after its position. Members taking
 * object cast to ObbetecParameter, so any other type throws InvalidCastException.
 */
using System;
using System.Data.Common;
using System.Collections;

namespace Obbetec.Data.ObbetecClient
{
    public class ObbetecParameterCollection : DbParameterCollection
    {
        private ArrayList parameters;

        public ObbetecParameterCollection() : base()
        {
            parameters = new ArrayList();
        }

        public virtual new ObbetecParameter this[int index]
        {
            set
            {
                parameters[index] = value;
            }
            get
            {
                return ((ObbetecParameter)parameters[index]);
            }
        }

        /// <summary>
        /// An unknown name makes IndexOf return -1, and ArrayList then throws
        /// ArgumentOutOfRangeException in both the getter and the setter.
        /// </summary>
        public virtual new ObbetecParameter this[string parameterName]
        {
            set
            {
                parameters[IndexOf(parameterName)] = value;
            }
            get
            {
                return ((ObbetecParameter)parameters[IndexOf(parameterName)]);
            }
        }

        public override int Count { get { return parameters.Count; } }
        public override bool IsFixedSize { get { return parameters.IsFixedSize; } }
        public override bool IsReadOnly { get { return parameters.IsReadOnly; } }
        public override bool IsSynchronized { get { return parameters.IsSynchronized; } }
        public override object SyncRoot { get { return parameters.SyncRoot; } }

        public virtual bool Contains(ObbetecParameter param)
        {
            return (parameters.Contains(param));
        }

        /// <summary>
        /// A null argument passes the cast and is searched for like any element; any other
        /// non-parameter type throws.
        /// </summary>
        public override bool Contains(object _object)
        {
            return (parameters.Contains((ObbetecParameter)_object));
        }

        public override bool Contains(string name)
        {
            return (IndexOf(name) != -1);
        }

        public virtual int IndexOf(ObbetecParameter name)
        {
            return (parameters.IndexOf(name));
        }

        public override int IndexOf(object name)
        {
            return (parameters.IndexOf((ObbetecParameter)name));
        }

        /// <summary>
        /// Compares ParameterName with string ==, which is exact and case-sensitive. When names are
        /// duplicated, the lowest index wins.
        /// </summary>
        public override int IndexOf(string name)
        {
            for (int _index = 0; _index < parameters.Count; _index++)
                if (((ObbetecParameter)parameters[_index]).ParameterName == name) return (_index);
            return (-1);
        }

        /// <summary>
        /// A missing name becomes -1, which RemoveAt(int) rejects with IndexOutOfRangeException.
        /// </summary>
        public override void RemoveAt(string name)
        {
            RemoveAt(IndexOf(name));
        }

        public override void RemoveAt(int index)
        {
            if (index >= 0 && index < Count)
            {
                parameters.RemoveAt(index);
            }
            else
            {
                throw new IndexOutOfRangeException("The specified index does not exist.");
            }
        }

        public override void CopyTo(Array arr, int index)
        {
        }

        public override void Clear()
        {
            parameters.Clear();
        }

        public override IEnumerator GetEnumerator()
        {
            return (parameters.GetEnumerator());
        }

        protected override DbParameter GetParameter(int index)
        {
            return (this[index]);
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return (this[parameterName]);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            this[parameterName] = (ObbetecParameter)value;
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            this[index] = (ObbetecParameter)value;
        }

        /// <summary>
        /// The parameter is appended before it is named, so Count - 1 is its own index. For
        /// example, an unnamed third parameter becomes "2". A parameter already named "2" stays in
        /// the list, and a lookup by that name returns whichever comes first.
        /// </summary>
        public ObbetecParameter Add(ObbetecParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentException("The value parameter is null.");
            }
            parameters.Add(parameter);
            if (parameter.ParameterName == null || parameter.ParameterName.Length == 0)
            {
                parameter.ParameterName = string.Format("{0}", parameters.Count - 1);
            }
            return (parameter);
        }

        /// <summary>
        /// Unlike Add(ObbetecParameter), this overload does not fill in an empty name.
        /// </summary>
        public ObbetecParameter Add(string name, ObbetecDbType obbetecType)
        {
            parameters.Add(new ObbetecParameter(name, obbetecType));
            return (this[parameters.Count - 1]);
        }

        /// <summary>
        /// Returns the position found by IndexOf(ObbetecParameter), so a parameter added twice
        /// reports its first position.
        /// </summary>
        public override int Add(object obj)
        {
            return (IndexOf(Add((ObbetecParameter)obj)));
        }

        /// <summary>
        /// Each element goes through Add(object), so a non-ObbetecParameter element throws
        /// InvalidCastException and the elements before it stay added.
        /// </summary>
        public override void AddRange(Array arr)
        {
            foreach (object o in arr)
            {
                Add(o);
            }
        }

        /// <summary>
        /// Unlike Add, this does not name an unnamed parameter. An index outside 0..Count makes
        /// ArrayList throw.
        /// </summary>
        public override void Insert(int i, object o)
        {
            parameters.Insert(i, (ObbetecParameter)o);
        }

        /// <summary>
        /// Removes only the first occurrence. A parameter that is not present is ignored.
        /// </summary>
        public override void Remove(object i)
        {
            parameters.Remove((ObbetecParameter)i);
        }
    }
}
