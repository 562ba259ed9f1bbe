/*
 * Computes MD5 digests through one provider instance held per hasher.
 */
using System.Security.Cryptography;

public sealed class Md5Hasher
{
    readonly MD5CryptoServiceProvider md5 =
        new MD5CryptoServiceProvider();

    public byte[] ComputeHash(byte[] data) => md5.ComputeHash(data);
}
