/*
 * Turns a stream with a four-byte header into a byte array, optionally DES-decrypting and then
 * inflating the bytes that follow. Both stages write into static memory streams shared by all
 * callers, so ReadLocked holds a lock around ReadPayload. ReadWithFallback calls ReadPayload
 * without the lock when ReadLocked throws HostProtectionException. If the stored key is all zero
 * bytes, the executing assembly's public key token is used as the key instead.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace EmbeddedResources {
internal class PayloadReader
{
private static readonly object syncRoot;
private static readonly MemoryStream decryptBuffer;
private static readonly MemoryStream inflateBuffer;

static PayloadReader (  )
{
decryptBuffer = new MemoryStream(0);
inflateBuffer = new MemoryStream(0);
syncRoot = new object (  );
}

private static byte[] GetPublicKeyToken ( Assembly assembly )
{
string name;
int index;
string hex;
long value;
byte[] token;

try {
name = assembly.FullName;
index = name.IndexOf("PublicKeyToken=");
if ( index < 0 ) {
index = name.IndexOf("publickeytoken=");
}
if ( index < 0 ) {
return null;
}
// 15 is the length of "PublicKeyToken=", so the index lands on the first token character; a token
// written as "null" returns null.
index += 15;
if ( name[index] == 'n' || name[index] == 'N' ) {
return null;
}
hex = name.Substring(index, 16);
value = long.Parse(hex, System.Globalization.NumberStyles.HexNumber);
token = BitConverter.GetBytes(value);
// BitConverter puts the low byte first on little-endian machines, so reversing the array puts the
// bytes in the order of the hex text.
Array.Reverse(token);
return token;
} catch {}
return null;
}

internal static byte[] ReadLocked ( Stream stream )
{
byte[] result;
object lockObject;

Monitor.Enter(lockObject = syncRoot);
try {
result = ReadPayload(97L, stream);
}
finally {
Monitor.Exit(lockObject);
}
return result;
}

internal static byte[] ReadWithFallback ( long seed, Stream stream )
{
try {
return ReadLocked(stream);
}
catch (HostProtectionException) {
return ReadPayload(97L, stream);
}
}

internal static byte[] ReadPayload ( long seed, Stream stream )
{
Stream source;
MemoryStream result;
int index;
ushort flags;
DESCryptoServiceProvider des;
byte[] iv;
byte[] key;
bool emptyKey;

	source = stream;
	result = null;
	// Header bytes 1 to 3 are skipped; the fourth holds the flags, stored bit-inverted.
	for (index = 1 ; index < 4 ; index++) {
		stream.ReadByte();
	}
	flags = (ushort) stream.ReadByte();
	flags = (ushort) ~flags;
	// Bit 2 of the inverted flags selects decryption, with an 8-byte IV and an 8-byte key
	// following the header.
	if ( (flags & 2) != 0 ) {
		des = new DESCryptoServiceProvider();
		iv = new byte[8];
		stream.Read(iv, 0, 8);
		des.IV = iv;
		key = new byte[8];
		stream.Read(key, 0, 8);
		emptyKey = true;
		foreach ( byte keyByte in key ) {
		if ( keyByte != 0 ) {
		emptyKey = false;
		break;
		}
		}
		if ( emptyKey == true ) {
		key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
		}
		des.Key = key;
		decryptBuffer.Position = 0L;
		ICryptoTransform decryptor = des.CreateDecryptor();
		int blockSize = decryptor.InputBlockSize;
		byte[] output = new byte[decryptor.OutputBlockSize];
		byte[] input = new byte[decryptor.InputBlockSize];
		int position = (int) stream.Position;
		int written;
		// Whole blocks are transformed while more than one block remains, so the last block goes
		// to TransformFinalBlock; a 44-byte stream read from offset 0 is at 20 after the header,
		// transforms blocks at 20 and 28, and finishes with the 8 bytes at 36.
		while ( position + blockSize < stream.Length ) {
		stream.Read(input, 0, blockSize);
		written = decryptor.TransformBlock(input, 0, blockSize, output, 0);
		decryptBuffer.Write(output, 0, written);
		position += blockSize;
		}
		stream.Read(input, 0, (int) (stream.Length - position));
		byte[] last = decryptor.TransformFinalBlock(input, 0, (int) (stream.Length - position));
		decryptBuffer.Write(last, 0, last.Length);
		source = decryptBuffer;
		source.Position = 0L;
		result = decryptBuffer;
	}
	DeflateStream inflater;
	int chunkSize;
	int read;
	byte[] chunk;
	// Bit 8 selects inflating, from the decrypted buffer when bit 2 was set and straight from the
	// stream otherwise; reading stops at the first chunk shorter than 1000 bytes.
	if ( (flags & 8) != 0 ) {
		inflateBuffer.Position = 0L;
		inflater = new DeflateStream( source, CompressionMode.Decompress);
		chunkSize = 1000;
		chunk = new byte[chunkSize];
		do {
		read = inflater.Read(chunk, 0, chunkSize);
		if ( read > 0 ) {
		inflateBuffer.Write(chunk, 0, read);
		}
		}
		while ( read >= chunkSize );
		result = inflateBuffer;
	}
	if ( result != null ) {
		return result.ToArray();
	}
	// With neither flag set, the bytes after the header are returned as they are.
	byte[] raw = new byte[stream.Length - stream.Position];
	stream.Read(raw, 0, raw.Length);
	return raw;
}
}
}
