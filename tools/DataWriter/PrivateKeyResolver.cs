using System.Security.Cryptography;

using Managers.Serialization.Bin;

namespace DataWriter
{
    /// <summary>
    /// The key resolver of the data writer: it holds the private half of the project's RSA key
    /// pair (public exponent 37), whose public modulus is in src/Managers/UnityKeyResolver.cs
    /// under key type 0x7F. Files signed with it are the only PrivateKey files the game accepts.
    /// This key must never be copied into the game's own code.
    /// </summary>
    public class PrivateKeyResolver : IBinKeyResolver
    {
        public const byte KeyType = 0x7F;

        private const string PrivateKeyPem = @"-----BEGIN RSA PRIVATE KEY-----
MIIEoAIBAAKCAQEAj5iNv2PG3Yanvp8S9Q5Kpsr56KPBOp4CmE3sUcT0ZYyAjxkg
n5HlqjJta56tWHpDlBzfp2ai7/WaujqySmgHq5g07TM5I8F5iW2ubOEmLiyZM9Xu
aWmK2sL2dA7LBkOz1m/cFr4y+zJRWS5tTY/IZ3/enbmnqObNukBwvYl4r0UawFxr
75yl648hr/p/7LsK4O9UXRNv0tFQLVULiFXLGgxzhgpnLMUK8QlH7dHbywDcPY8G
ZE42C+PCWLUWUOavjyxrVgkxJIIp1BA8FL2SZ5C6QLjOE9vU+wZ9D30bm5KYAjwi
7nHSqWhgdmLMkkA1Nt+BpRFYoa1n0ormupMXuQIBJQKCAQAUstGMmMK4Jdw3JxLg
cMND3K5muQu1bBwMuoLtzfm2/37ta2ffplPX9NGAhZM4ksbbsSKLcfcyu55gCHXz
qYSQqYsWqNMw+UstLcq6XGr7H8xIDGLxNmunmvMXpeFNAtcKJy/eYJrzxq0q1kJ+
ftDHbGCqVrmbzj3xVWWVjgzIiuUdfHMMKUJAltjgUi1Lk8GTlghG5BlJt2o7fwjR
LjgIL2zsg+mlf0LhC8rb9PHD089UNS9UP3sOJzkIcd7LZ/utHwqtgIOEY+rI7Brp
v70u7iJQWG7uc7gtQgauaYGWeedZnPzh6o4YnPgKZHS/oInByImDICkwUZZKg/FZ
6BhtAoGBAOQd/VsbglruUy12PEddFGIgGJlUCKQUwa4XamMebFUcmgS4mgM1f7mv
9sNRx/pNC0nu7eH/yNKffJ6oemBmWg2QTTgY+ilgzGXO9RJHty2fIMnuHcZH+p+s
0ty1yy0kXgKMkzGD8abSqv8Y2Xbf2vqSjSA3BiQHu2UReTzHKFGHAoGBAKElz7Kv
vA9dJXOlhB5TVZnQ9eGdPFxOpzEZKVs+uNFEqWsknT8LInFH0LVGFpQ/aCP2cCwM
DP26NwgFpLxHaz/919kpY3ddQJczNS8XZDRS2+JFNYY1nmeUOZH/tftzRuB399cL
NPIL/GiVcGvA+37z8ydwXBbavAAcHk+TsJy/AoGAEn743d+iyRo+GHFe1VqS8zMI
6dZhkMNpplTs80en6zmrn4SW3apkTVN032d+6sf5/xNfZVntsDZx41nEu7VFkmWl
ZWnPGBya8397p4lGNCGotm1ArzZEwNapUCpqa3Gmwe+46FbOZ3jdbqEmY5WcIieO
5u+0Y8lGi6d4iGMsyFcCgYB1mCHxGHR56gaSqTblsm7l3ayCCvSyD+HJ4e2/H+6m
jAztUhHh5YfWH6Yjan8t6RSknxOVw5rG/YIanFWeJkdYNccGQMwK/twbTuGe545P
shYT0aOZSbjIIA5VyHAKhI2quGi/hLfu5ibkiLnSFzQQiIEBGqQQrXRuyGklUBkY
bwKBgDuMiOfUVF7Iol5okrl4nL+KcY88uToCxx+E2/kJ1Oo7MWP9YG15OrmFCDj3
QBRODEJggP+KmjsXOdqSLHS46UqT3Nm8pwrcrzuIMo68mB95E/I6uzkgZkSeB7iT
x/E05kfQIUEqHG2jR2UGSJPjs9PcGXtQaVRs8GNRcYq9kRh9
-----END RSA PRIVATE KEY-----";

        public RSACryptoServiceProvider GetPrivateKey(out byte type)
        {
            type = KeyType;
            return CreateProvider(true);
        }

        public RSACryptoServiceProvider GetPublicKey(byte type)
        {
            CheckType(type);
            return CreateProvider(false);
        }

        public byte[] GetPublicKeyBytes(byte type)
        {
            CheckType(type);
            using (RSACryptoServiceProvider provider = CreateProvider(false))
            {
                return provider.ExportParameters(false).Modulus;
            }
        }

        public byte[] GenerateIVPassphrase(int size)
        {
            return RandomNumberGenerator.GetBytes(size);
        }

        private static void CheckType(byte type)
        {
            if (type != KeyType)
                throw new CryptographicException();
        }

        private static RSACryptoServiceProvider CreateProvider(bool includePrivate)
        {
            RSAParameters parameters;
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportFromPem(PrivateKeyPem);
                parameters = rsa.ExportParameters(includePrivate);
            }

            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.ImportParameters(parameters);
            return provider;
        }
    }
}
