/*
 * Shuffles a list in place with a Fisher–Yates pass, drawing each swap index from a cryptographic
 * random source.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

public static class ShuffleList {
    public static void Shuffle<T>(this IList<T> list) {
        RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
        int n = list.Count;
        while (n > 1) {
            byte[] box = new byte[sizeof(uint)];
            do provider.GetBytes(box);
            while (!(System.BitConverter.ToUInt32(box, 0) < n * (System.UInt32.MaxValue / n)));
            int k = (int)(System.BitConverter.ToUInt32(box, 0) % n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
