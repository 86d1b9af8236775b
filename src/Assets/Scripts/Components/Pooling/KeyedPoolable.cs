/*
 * Gives a pooled object an integer key: the hash of UniqueKey for None or Keyed types, or the
 * PoolableType value otherwise. The hash is recomputed whenever the object is edited in the
 * inspector, and lazily while it is still 0.
 */
#region Using Directives

using WelmeVex.Attributes;
using WelmeVex.Helpers.Enums;

using UnityEngine;

#endregion

namespace WelmeVex.Components.Pooling
{
	public class KeyedPoolable : Poolable
	{
        public string UniqueKey;

        [ReadOnly]
        public int UniqueId;

        protected void OnValidate()
        {
            this.AssignUniqueId();
        }

        protected void AssignUniqueId()
        {
            if (UniqueKey != null)
            {
                UniqueId = UniqueKey.GetHashCode();
            }
        }

        #region Accessors

        public override int PoolableKey
        {
            get 
            {
                switch (PoolableType)
                {
                    case PoolableType.None:
                    case PoolableType.Keyed:
                        // Covers objects whose OnValidate never ran; a key whose hash is 0 is
                        // recomputed on every read.
                        if (UniqueId == 0)
                        {
                            this.AssignUniqueId();
                        }
                        return UniqueId;

                    default:
                        return (int)PoolableType;
                }
            }
        }
        #endregion
    }
}
