/*
 * Provides a License whose key is the GUID of the type passed in, and IndexerClass, whose indexer,
 * groupRank and TableName read and write element 0 of internal arrays.
 */
using System;
using System.ComponentModel;

namespace LizardControls
{
    public class RunTimeLicence : License
    {
        private Type type;

        public override void Dispose()
        {
            // Do Nothing
        }

        /// <summary>
        /// Rejecting null here lets LicenseKey dereference type without a check.
        /// </summary>
        public RunTimeLicence(Type type)
        {
            if (type == null)
            {
                throw new NullReferenceException("The licensed type reference may not be null.");
            }
            this.type = type;
        }

        public override string LicenseKey
        {
            get 
            {
                return type.GUID.ToString();
            }
        }

    }

    internal class IndexerClass : LizardControls.lizardInterface
    {
        /// <summary>
        /// The indexer ignores its argument, and both it and groupRank use _rank[0]. The array
        /// starts empty, so any get or set throws IndexOutOfRangeException until a non-empty array
        /// is assigned.
        /// </summary>
        internal Int32[] _rank = new Int32[]{};

        public Int32 this[Int32 index]
        {
            // Get
            get { return _rank[0]; }

            // Set
            set { _rank[0] = value; }
        }

        public Int32 groupRank
        {
            // Get
            get
            {
                return _rank[0];
            }

            // Set
            set
            {
                _rank[0] = value;
            }
        }

        /// <summary>
        /// TableName follows the same rule with _what[0].
        /// </summary>
        internal Object[] _what = new Object[]{};

        public Object TableName
        {
            // Get
            get
            {
                return _what[0];
            }

            // Set
            set
            {
                _what[0] = value;
            }
        }
    }
}
