/*
 * Holds a key and an initialization vector as byte arrays. ToSymmetricKey hands the same array
 * references to the PluginsXml.SymmetricKey type, so changes to either array show in both objects.
 */
using System;
using System.Security.Cryptography;
using ValraVel.Bo.PluginsXml;


namespace ValraVel.Bo
{
    public class SymmetricKey
    {
        public SymmetricKey()
        {

        }

        public Byte[] Key { get; set; }
        public Byte[] Vector { get; set; }

        public PluginsXml.SymmetricKey ToSymmetricKey()
        {
            return new PluginsXml.SymmetricKey { Key = Key, Vector = Vector };
        }
    }
}
