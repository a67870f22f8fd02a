using System;
using System.Collections.Specialized;
using System.Text;
using Lanlavik;
using Lanlavik.Data;
using Lanlavik.Progiciel.Security;
using Lanlavik.Progiciel.Data.Licence.ActivationProcess;

namespace Lanlavik.Progiciel.Data.Licence {
  /// <summary>
  /// Represents a licence id in byte[6] format, and allow to convert it in a string and vice versa.
  /// </summary>
  internal class LicenceId : BaseKey {
    /// <summary>
    /// Seed passed to the Pearson hash; changing it changes every hash byte and makes all
    /// previously issued codes fail Check.
    /// </summary>
    private const int _licenceIdHashSeed = 0x4d;

    /// <summary>
    /// Byte orders for the first four key bytes; Shuffle picks a row with (seed / 0x40) % 4, so
    /// only the first four rows are ever used.
    /// </summary>
    private static readonly byte[][] _table = new byte[][]
    {
      new byte[] { 0, 1, 2, 3 },
      new byte[] { 3, 2, 1, 0 },
      new byte[] { 3, 0, 1, 2 },
      new byte[] { 2, 3, 0, 1 },
      new byte[] { 1, 0, 3, 2 }
    };

    /// <summary>
    /// Gives the unique licence Id, maximum value 2 downto 31.
    /// </summary>
    public int Id { get { return _licenceId; } }
    private int _licenceId = 0;
    private byte _version = 0;
    private byte _hash = 0;
    /// <summary>
    /// The same key both encrypts and decrypts, so it must stay identical on the side that issues
    /// codes and the side that checks them.
    /// </summary>
    private readonly byte[] _licenceIdKey = new byte[] { 0x00, 0x00, 0x00, 0x00 }; // placeholder key

    /// <summary>
    /// Create a new licenceId with its Id attribute.
    /// </summary>
    /// <param name="licenceId">Id of Licence</param>
    public LicenceId (int licenceId) {
      _licenceId = licenceId;
    }

    /// <summary>
    /// Get a string version of the key in base 32.
    /// </summary>
    /// <returns>string in base 32.</returns>
    public override string ToString () {
      // Concatenates the chunks from ToStrings with no separator, so the result is the nine base32
      // characters of Key().
      string s = "";
      string[] tmp = ToStrings(Key(), 3);
      foreach (string t in tmp) {
        if (!String.IsNullOrEmpty(s)) {
          s += t;
        }
        else {
          s += t;
        }
      }
      return s;
    }

    /// <summary>
    /// Recovers the informations stored in the licence Id key.
    /// </summary>
    /// <param name="key">The key from which the structured data will be recovered.</param>
    protected override void FromArray (byte[] key) {
      // Bytes 0 to 3 hold the id in the platform byte order used by BitConverter.
      _licenceId = BitConverter.ToInt32(key, 0);

      // Bytes 4 and 5 are stored high byte first, so they are swapped before reading them as a
      // little-endian ushort.
      byte[] b = new byte[2];
      b[0] = key[5];
      b[1] = key[4];

      // Bit layout of the 16-bit field: bits 0-2 unused, bits 3-5 a pseudo-random filler, bits 6-7
      // the version (0 to 3), bits 8-15 the hash. The layout must match ToArray and Uncrypt.
      BitVector32 bv = new BitVector32(BitConverter.ToUInt16(b, 0));
      BitVector32.Section sect1 = BitVector32.CreateSection(0x07);
      BitVector32.Section sect2 = BitVector32.CreateSection(0x07, sect1);
      BitVector32.Section sect3 = BitVector32.CreateSection(0x03, sect2);
      BitVector32.Section sect4 = BitVector32.CreateSection(0xff, sect3);

      _version = Convert.ToByte(bv[sect3]);
      _hash = Convert.ToByte(bv[sect4]);
    }

    /// <summary>
    /// Shuffle a LicenceId key, use to scramble the licence Id.
    /// </summary>
    /// <param name="key">The licence Id byte[] to shuffle.</param>
    /// <param name="seed">An integer use to shuffle.</param>
    /// <returns>A shuffled key.</returns>
    public static byte[] Shuffle (byte[] key, byte seed) {
      byte[] result = new byte[key.Length];
      Array.Copy(key, result, key.Length);

      // Example: seed 0xC5 = 197 gives 197 / 64 = 3, so row {2, 3, 0, 1}, and 197 / 8 % 32 = 24,
      // so a rotation of 24 bits. Bytes 4 and 5 are left in place.
      byte[] v1 = _table[(seed / 0x40) % 4];
      result[0] = key[v1[0]];
      result[1] = key[v1[1]];
      result[2] = key[v1[2]];
      result[3] = key[v1[3]];

      // A rotation of 0 shifts right by 32, which C# masks to 0, so the value is ORed with itself
      // and stays unchanged.
      uint v2 = RotateLeft(BitConverter.ToUInt32(result, 0), (byte)(((uint)seed / (uint)0x8) % (uint)0x20));

      Array.Copy(BitConverter.GetBytes(v2), result, 4);
      return result;
    }

    /// <summary>
    /// Requires bits in 0 to 31; callers guarantee this with % 0x20.
    /// </summary>
    private static uint RotateLeft (uint original, byte bits) {
      return (original << bits) | (original >> (0x20 - bits));
    }

    private static uint RotateRight (uint original, byte bits) {
      return (original >> bits) | (original << (0x20 - bits));
    }

    /// <summary>
    /// Unshuffle a LicenceId key.
    /// </summary>
    /// <param name="key">A byte[4] which represent a part of the licence Id which must be unshuffle.</param>
    /// <param name="seed">An integer use to unshuffle the byte array.</param>
    /// <returns>An byte array which is unshuffled.</returns>
    public static byte[] Unshuffle (byte[] key, byte seed) {
      byte[] result = new byte[key.Length];
      Array.Copy(key, result, key.Length);

      byte[] shuffled = new byte[key.Length];
      Array.Copy(key, shuffled, key.Length);

      // Undoes Shuffle in reverse order: first the rotation, then the byte permutation, using the
      // same seed.
      byte[] toLeftRotate = new byte[key.Length];

      uint v2 = RotateRight(BitConverter.ToUInt32(shuffled, 0), (byte)(((uint)seed / (uint)0x8) % (uint)0x20));

      Array.Copy(BitConverter.GetBytes(v2), toLeftRotate, 4);

      byte[] v1 = _table[seed / 0x40 % 4];

      result[v1[0]] = toLeftRotate[0];
      result[v1[1]] = toLeftRotate[1];
      result[v1[2]] = toLeftRotate[2];
      result[v1[3]] = toLeftRotate[3];

      return result;
    }

    /// <summary>
    /// Encrypt the key.
    /// </summary>
    /// <returns>byte[] representing the encrypted key.</returns>
    protected override byte[] Crypt () {
      byte[] result = ToArray();

      // The seed is the hash byte, which also sits unshuffled in bytes 4 and 5 so that Uncrypt can
      // recover it before unshuffling.
      result = Shuffle(result, _hash);

      return DataSecure.CryptDecrypt(result, _licenceIdKey);
    }

    /// <summary>
    /// Decrypt the key.
    /// </summary>
    /// <param name="key">The key to decrypt.</param>
    /// <returns>the decrypted key</returns>
    protected override byte[] Uncrypt (byte[] key) {
      // Any decoded buffer is truncated or zero-padded to the six bytes of the key layout.
      Array.Resize(ref key, 6);

      byte[] result = DataSecure.CryptDecrypt(key, _licenceIdKey);

      Array.Resize(ref result, 6);

      byte[] sb = new byte[2];
      sb[0] = result[5];
      sb[1] = result[4];

      BitVector32 bv = new BitVector32(BitConverter.ToUInt16(sb, 0));
      BitVector32.Section sect1 = BitVector32.CreateSection(0x07);
      BitVector32.Section sect2 = BitVector32.CreateSection(0x07, sect1);
      BitVector32.Section sect3 = BitVector32.CreateSection(0x03, sect2);
      BitVector32.Section sect4 = BitVector32.CreateSection(0xff, sect3);

      // The hash in bits 8-15 is the seed Shuffle used in Crypt, so it must be read before
      // unshuffling.
      return Unshuffle(result, Convert.ToByte(bv[sect4]));
    }

    /// <summary>
    /// Only the four id bytes are hashed, so the version and filler bits do not affect the hash.
    /// </summary>
    private static byte ComputeLicenceIdHash (byte[] partialKey) {
      byte[] key = new byte[4];
      Array.Copy(partialKey, 0, key, 0, 4);

      return new PearsonHash().ComputeHash(key, _licenceIdHashSeed);
    }

    /// <summary>
    /// Serializes the LicenceId Structure into a byte array.
    /// </summary>
    /// <returns>The byte array containing the serialized LicenceId Structure.</returns>
    protected override byte[] ToArray () {
      byte[] t = new byte[6];
      Array.ConstrainedCopy(BitConverter.GetBytes(_licenceId), 0, t, 0, 4);

      BitVector32 bv = new BitVector32(0x00);

      BitVector32.Section sect1 = BitVector32.CreateSection(0x07);
      BitVector32.Section sect2 = BitVector32.CreateSection(0x07, sect1);
      BitVector32.Section sect3 = BitVector32.CreateSection(0x03, sect2);
      BitVector32.Section sect4 = BitVector32.CreateSection(0xff, sect3);

      bv[sect3] = _version;
      // Seeded with the id, so the filler bits are the same every time for a given id and Encode
      // is deterministic.
      Random r = new Random(_licenceId);
      bv[sect2] = r.Next(8);
      // The hash is computed while bytes 4 and 5 are still zero; only the first four bytes count
      // anyway.
      bv[sect4] = ComputeLicenceIdHash(t);

      _hash = Convert.ToByte(bv[sect4]);
      // Writes the low byte of the field to byte 5 and the next byte to byte 4, the swapped order
      // FromArray expects.
      Array.Copy(BitConverter.GetBytes(bv.Data), 0, t, 5, 1);
      Array.Copy(BitConverter.GetBytes(bv.Data), 1, t, 4, 1);

      return t;
    }

    /// <summary>
    /// Crypt, shuffle an convert a Licence Id from byte[] to base32 byte[] ant back.
    /// </summary>
    /// <returns>a byte[9] which is the key.</returns>
    public override byte[] Key () {
      byte[] key = Crypt();

      byte[] base32 = BaseConverter.ToBase32Buffer(key);

      // Keeps nine base32 characters; Check rejects codes of any other length.
      Array.Resize(ref base32, 9);

      return base32;
    }

    /// <summary>
    /// Converts a LicenceId into base32 representation.
    /// </summary>
    /// <param name="licenceId">The licence id to encode.</param>
    /// <returns>a string containing the base32 representation.</returns>
    public static string Encode (int licenceId) {
      return new LicenceId(licenceId).ToString();
    }

    /// <summary>
    /// Revert the Encode Method.
    /// </summary>
    /// <param name="encodedLicenceId">The base32 representation.</param>
    /// <returns>An integer which is the license Id.</returns>
    public static int Decode (string encodedLicenceId) {
      LicenceId licenceid;
      GetKey(out licenceid, Encoding.ASCII.GetBytes(encodedLicenceId));

      return licenceid.Id;
    }

    /// <summary>
    /// Check if a key is a licenceId.
    /// </summary>
    /// <param name="licenceId">the key to check</param>
    /// <returns>true if the key is a licenceId, false else</returns>
    public static bool Check (string licenceId) {
      try {
        // Only nine-character codes can be valid; anything else is rejected before decoding.
        if ((String.IsNullOrEmpty(licenceId) == true) || (licenceId.Length != 9)) {
          return false;
        }

        byte[] key = Encoding.ASCII.GetBytes(licenceId);

        LicenceId licence;
        GetKey(out licence, key);
        // A mismatch between the stored hash and one recomputed from the decoded id means the code
        // was mistyped or forged.
        return (licence._hash == ComputeLicenceIdHash(BitConverter.GetBytes(licence._licenceId)));
      }
      catch (Exception) {
        return false;
      }
    }

    #region Constructeurs publics supplémentaires
    /// <summary>
    /// Create no LicenceId with the defaut constructor.
    /// </summary>
    public LicenceId () { }
    #endregion Constructeurs publics supplémentaires
  }
}
