// Stand-in for System.Data.OleDb.OleDbParameterCollection (Jet OLE DB provider, absent here): the
// parameters of a command, in the order of its '?' marks.
namespace System.Data.OleDb
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;

    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> _items = new List<OleDbParameter>();

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            OleDbParameter parameter = new OleDbParameter(parameterName, oleDbType, size, sourceColumn);
            this._items.Add(parameter);
            return parameter;
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter parameter = new OleDbParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value;
            this._items.Add(parameter);
            return parameter;
        }

        public override int Count
        {
            get { return this._items.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)this._items).SyncRoot; }
        }

        public override int Add(object value)
        {
            // A null, or a parameter already held by another collection, is added as it is; the
            // OLE DB collection throws ArgumentNullException or ArgumentException for these.
            this._items.Add((OleDbParameter)value);
            return this._items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                this.Add(value);
            }
        }

        public override void Clear()
        {
            this._items.Clear();
        }

        public override bool Contains(object value)
        {
            return this._items.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return this.IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)this._items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return this._items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return this._items.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return this._items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            this._items.Insert(index, (OleDbParameter)value);
        }

        public override void Remove(object value)
        {
            this._items.Remove(value as OleDbParameter);
        }

        public override void RemoveAt(int index)
        {
            this._items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            // An unknown name gives index -1, so this throws ArgumentOutOfRangeException, as the
            // by-name GetParameter and SetParameter do; the OLE DB collection throws
            // IndexOutOfRangeException.
            this._items.RemoveAt(this.IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return this._items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return this._items[this.IndexOf(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            this._items[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            this._items[this.IndexOf(parameterName)] = (OleDbParameter)value;
        }
    }
}
