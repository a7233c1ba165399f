/*
 * Provides a mutable two-value container whose equality and hash code are based on both components
 * rather than on reference identity.
 */
namespace RFIDReaderTool.Common
{
    public class Pair<X, Y>
    {
        #region CTORs
        public Pair()
        {
        }

        public Pair(X first, Y second)
        {
            this._x = first;
            this._y = second;
        }
        #endregion CTORS

        #region Properties
        private X _x;
        public X first
        {
            get { return this._x; }
            set { this._x = value; }
        }

        private Y _y;
        public Y second
        {
            get { return this._y; }
            set { this._y = value; }
        }
        #endregion Properties

        #region Overrides
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj == (object)this)
            {
                return true;
            }
            Pair<X, Y> p = obj as Pair<X, Y>;
            if (p == null)
            {
                return false;
            }
            // Components match when both are null or when this side's Equals accepts the other
            // side's value; a null on only one side gives false.
            if ((this.first == null && p.first == null)
                || (this.first != null && this.first.Equals(p.first)))
            {
                if (this.second == null && p.second == null)
                    return true;
                else
                    if (this.second != null)
                    return this.second.Equals(p.second);
                else
                    return false;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the component hashes with XOR, treating null as 0, so hashes 5 and 3 give
            // 6. Because both components are settable, the hash changes with them, so a pair must
            // not be modified while it is a key in a hash-based collection.
            int value = 0;
            if (this.first != null)
            {
                value += this.first.GetHashCode();
            }
            if (this.second != null)
            {
                value = value ^ this.second.GetHashCode();
            }
            return value;
        }
        #endregion Overrides
    }
}
