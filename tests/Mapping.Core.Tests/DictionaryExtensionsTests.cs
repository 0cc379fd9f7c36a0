/*
 * Checks two helpers. GetValueOrDefault must return the stored value, or null for a missing key,
 * on both concurrent and plain dictionaries. DefaultDictionary must create a value through its
 * factory on the first access to a missing key.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Mapping.Core.Extensions;
using Xunit;

namespace Mapping.Core.Tests
{
    public class DictionaryExtensionsTests
    {
        [Fact]
        public void GetValueOrDefault_GivesTheValueOrNullOnBothDictionaryKinds()
        {
            var concurrent = new ConcurrentDictionary<string, string> { ["a"] = "1" };
            var plain = new Dictionary<string, string> { ["a"] = "1" };

            Assert.Equal("1", DictionaryExtensions.GetValueOrDefault(concurrent, "a"));
            Assert.Null(DictionaryExtensions.GetValueOrDefault(concurrent, "b"));
            Assert.Equal("1", DictionaryExtensions.GetValueOrDefault(plain, "a"));
            Assert.Null(DictionaryExtensions.GetValueOrDefault(plain, "b"));
        }

        [Fact]
        public void DefaultDictionary_CreatesAMissingValueOnceWhileTheBaseIndexerThrows()
        {
            int made = 0;
            var dictionary = new DictionaryExtensions.DefaultDictionary<string, List<int>>(() =>
            {
                made++;
                return new List<int>();
            });

            dictionary["a"].Add(1);
            dictionary["a"].Add(2);

            // The second access to "a" reuses the stored list, so the factory ran once and both
            // additions landed in one list.
            Assert.Equal(1, made);
            Assert.Equal(new[] { 1, 2 }, dictionary["a"]);
            // Through the base Dictionary type, the defaulting indexer is not used, so a missing
            // key raises the usual KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => ((Dictionary<string, List<int>>)dictionary)["b"]);
        }
    }
}
