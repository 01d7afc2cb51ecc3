/*
 * Names five symmetric cipher algorithms as internal enum values to choose between.
 */
using System.Security.Cryptography;

namespace LorsaRix.Licensing
{
	internal enum EncryptionProvider
	{
		DES,
		RC2,
		Rijndael,
		TripleDES,
		RC4,
	}
}
