// Replaces the maker's Common library (Common.SerializableDictionary): a Dictionary that
// BinaryFormatter can save and load (the serialization constructor hands on to Dictionary's).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
