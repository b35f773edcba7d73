// Stands for the IKVM java.security / javax.crypto classes: SHA1PRNG SecureRandom and the AES KeyGenerator.
using System;
using System.Security.Cryptography;

namespace java.security
{
    public interface Key
    {
        byte[] getEncoded();
    }

    public class SecureRandom
    {
        private byte[] state;
        private byte[] remainder;
        private int remCount;

        public static SecureRandom getInstance(string algorithm)
        {
            if (algorithm != "SHA1PRNG")
                throw new ArgumentException(algorithm + " SecureRandom not available");
            return new SecureRandom();
        }

        /// <summary>
        /// Java's SHA1PRNG mixes a new seed into the existing state and seeds itself if nextBytes
        /// comes first. This stub replaces the state, and nextBytes with no seed throws
        /// NullReferenceException.
        /// </summary>
        public void setSeed(byte[] seed)
        {
            using (SHA1 sha = SHA1.Create())
                state = sha.ComputeHash(seed);
            remCount = 0;
        }

        // Java's SHA1PRNG: each output block is SHA1(state), then state += block + 1.
        public void nextBytes(byte[] result)
        {
            int index = 0;
            while (remCount > 0 && index < result.Length)
            {
                result[index++] = remainder[20 - remCount];
                remCount--;
            }
            using (SHA1 sha = SHA1.Create())
            {
                while (index < result.Length)
                {
                    byte[] output = sha.ComputeHash(state);
                    int last = 1;
                    bool changed = false;
                    for (int i = 0; i < state.Length; i++)
                    {
                        int v = (sbyte)state[i] + (sbyte)output[i] + last;
                        byte t = (byte)v;
                        changed |= state[i] != t;
                        state[i] = t;
                        last = v >> 8;
                    }
                    if (!changed) state[0]++;
                    int todo = Math.Min(result.Length - index, output.Length);
                    Array.Copy(output, 0, result, index, todo);
                    index += todo;
                    remainder = output;
                    remCount = output.Length - todo;
                }
            }
        }
    }
}

namespace javax.crypto
{
    public interface SecretKey : java.security.Key
    {
    }

    class SecretKeySpec : SecretKey
    {
        private readonly byte[] key;
        public SecretKeySpec(byte[] key) { this.key = key; }
        public byte[] getEncoded() { return (byte[])key.Clone(); }
    }

    public class KeyGenerator
    {
        private int keysize = 128;
        private java.security.SecureRandom random;

        public static KeyGenerator getInstance(string algorithm)
        {
            if (algorithm != "AES")
                throw new ArgumentException(algorithm + " KeyGenerator not available");
            return new KeyGenerator();
        }

        /// <summary>
        /// Accepts any keysize, unlike Java's AES KeyGenerator, which rejects sizes other than 128,
        /// 192 and 256.
        /// </summary>
        public void init(int keysize, java.security.SecureRandom random)
        {
            this.keysize = keysize;
            this.random = random;
        }

        public SecretKey generateKey()
        {
            byte[] key = new byte[keysize / 8];
            random.nextBytes(key);
            return new SecretKeySpec(key);
        }
    }
}
