/*
 * Compares byte arrays by content so they can act as keys in hashed collections; two arrays match
 * when both are null, or when they have equal length and the same bytes in order.
 */
namespace Localization
{
  using System;
  using System.Collections.Generic;

  internal sealed class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public ByteArrayComparer() { }

        public bool Equals(byte[] left, byte[] right)
        {
            if (left == null || right == null) { return (left == right); }
            if (left.Length != right.Length)
                { return false; }
            for (var i = 0; i < left.Length; i += 1)
                { if (left[i] != right[i]) { return false; } }
            return true;
        }

        public int GetHashCode(byte[] key)
        {
            if (key == null) { throw new ArgumentNullException(ResourceLookup.GetString(ResourceKeyMap.GetKey(56859))); }
            var sum = 0;
            // The hash ignores byte order: {1,2} and {2,1} both hash to 3, yet Equals tells them
            // apart.
            foreach (byte b in key) { sum += b; }
            return sum;
        }
    }
}
