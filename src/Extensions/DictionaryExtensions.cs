/*
 * Looks up a key and returns null when it is absent, for both concurrent and plain dictionaries;
 * the class constraint makes null the "missing" result. The nested dictionary creates and stores a
 * value from a factory the first time a missing key is read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Mapping.Core.Extensions;

public static class DictionaryExtensions
{
    public static TValue GetValueOrDefault<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
    {
        dictionary.TryGetValue(key, out var value);
        return value;
    }
    public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : class
    {
        dictionary.TryGetValue(key, out var value);
        return value;
    }

    public class DefaultDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private readonly Func<TValue> _defaultFactory;
        public DefaultDictionary(Func<TValue> defaultFactory)
        {
            _defaultFactory = defaultFactory;
        }
        /// <summary>
        /// Because this hides the base indexer with new, the auto-insert happens only through a
        /// DefaultDictionary-typed reference; read through a Dictionary reference, a missing key
        /// throws KeyNotFoundException.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                if (!TryGetValue(key, out var value))
                {
                    value = _defaultFactory();
                    Add(key, value);
                }
                return value;
            }
            set => base[key] = value;
        }
    }
}
