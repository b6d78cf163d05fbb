/*
 * Packs a type byte, an optional trial count, a user id and a major version into bytes after a
 * fixed header byte, and appends a one-byte check value. It then scrambles the bytes and writes
 * them as uppercase hex. The string constructor reverses each step and throws SecurityException
 * unless the header byte and the check value agree. IsValid wraps that constructor as a boolean
 * test. CalculateHash returns the count of set bits, and XorBytes serves both directions because
 * XOR with the same key restores the input.
 */
namespace FastFormatter
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Security;
    using System.Text;

    /// <summary>
    /// Summary description for SerialNumber.
    /// </summary>
    internal class SerialNumber
    {
        public enum SerialType { Trial, Full };

        /// <summary>
        /// Written first in every encoding and compared on decoding, where a mismatch makes the
        /// constructor throw.
        /// </summary>
        private const byte validHeader = 5;
        private const int validLength = 16;
        public const int DefaultTrialCount = 10;
        /// <summary>
        /// Only Trial serials carry a count, so a decoded Full serial keeps DefaultTrialCount.
        /// </summary>
        private int trialCount = DefaultTrialCount;
        private SerialType type;
        private byte softwareMajorVersion;
        private uint userId;

        public int TrialCount
        {
            get { return trialCount; }
        }

        public SerialType Type
        {
            get { return type; }
        }

        public byte SoftwareMajorVersion
        {
            get { return softwareMajorVersion; }
        }

        public uint UserId
        {
            get { return userId; }
        }

        /// <summary>
        /// The unscrambled layout is: header, type, the trial count for Trial only, four user-id
        /// bytes (BinaryWriter writes little-endian), version, then the check value. That gives 8
        /// bytes or 16 hex characters for Full, and 9 bytes or 18 characters for Trial.
        /// </summary>
        public string EncodedSerialNumber
        {
            get
            {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);

                binaryWriter.Write(validHeader);
                binaryWriter.Write((byte)type);
                if (type.Equals(SerialType.Trial))
                {
                    // Cast to a byte, so larger counts wrap; for example, 300 is stored as 44.
                    binaryWriter.Write((byte)this.trialCount);
                }
                binaryWriter.Write(this.userId);
                binaryWriter.Write(softwareMajorVersion);
                binaryWriter.Flush();
                binaryWriter.Close();
                byte[] bytes = memoryStream.ToArray();
                memoryStream.Close();
                // The check value covers the unscrambled bytes, before XorBytes runs.
                byte hash = this.CalculateHash(bytes);
                byte[] serialNumberBytes = new byte[bytes.Length + 1];
                bytes.CopyTo(serialNumberBytes, 0);
                serialNumberBytes[serialNumberBytes.Length - 1] = hash;
                this.XorBytes(serialNumberBytes);
                string encodedSerialNumber = this.ConvertByteArrayToHexString(serialNumberBytes);
                return encodedSerialNumber;
            }
        }

        public SerialNumber(SerialType serialType, byte softwareMajorVersion, uint userId, int trialCount)
        {
            this.type = serialType;
            this.softwareMajorVersion = softwareMajorVersion;
            this.userId = userId;
            this.trialCount = trialCount;
        }

        public SerialNumber(string encodedSerialNumber)
        {
            bool isValid = true;
            
            // Accepts exactly the two lengths EncodedSerialNumber produces: 16 characters for Full
            // and 18 for Trial.
            if (encodedSerialNumber == null || (encodedSerialNumber.Length != validLength && encodedSerialNumber.Length != validLength + 2))
                isValid = false;  //invalid length
            else
            {
                try
                {
                    byte[] serialNumberBytes = ConvertHexStringToByteArray(encodedSerialNumber);
                    XorBytes(serialNumberBytes);
                    MemoryStream memoryStream = new MemoryStream(serialNumberBytes);
                    memoryStream.Position = 0;
                    BinaryReader binaryReader = new BinaryReader(memoryStream);
                    byte header = binaryReader.ReadByte();
                    // Only Trial (0) reads a count byte; any other value is read with the shorter
                    // layout.
                    this.type = (SerialType)binaryReader.ReadByte();
                    if (this.type == SerialType.Trial)
                    {
                        this.trialCount = binaryReader.ReadByte();
                    }
                    this.userId = binaryReader.ReadUInt32();
                    this.softwareMajorVersion = binaryReader.ReadByte();
                    // Reading past the end, for example a 16-character string whose type byte says
                    // Trial, throws EndOfStreamException, which the catch below turns into an
                    // invalid result.
                    byte testHash = binaryReader.ReadByte();
                    //calculate the hash header, type, userid, majorVersion
                    //move to the first byte and grab all the data in the buffer
                    memoryStream.Position = 0;
                    int numBytesToRead = 0;
                    if (this.type == SerialType.Trial)
                        numBytesToRead = 9;
                    else
                        numBytesToRead = 8;
                        
                    // Rewinds and re-reads every byte except the final check byte: 7 for Full and
                    // 8 for Trial, matching what EncodedSerialNumber hashed.
                    byte[] headerBytesToHash = binaryReader.ReadBytes(numBytesToRead - 1);
                    byte hash = CalculateHash(headerBytesToHash);

                    if (testHash != hash || header != validHeader)
                        isValid = false; //invalid hash or header
                    binaryReader.Close();
                    memoryStream.Close();
                }
                catch
                {
                    // This also covers non-hex characters rejected by Convert.ToByte.
                    isValid = false;
                    //assume something bad happened while deserializing...
                }
            }

            if (!isValid)
                throw new SecurityException("Invalid serial number");
        }

        /// <summary>
        /// Returns false only on SecurityException, and the constructor turns each internal failure
        /// into one, so bad input yields false rather than an exception.
        /// </summary>
        public static bool IsValid(string encodedSerialNumber)
        {
            bool isValid = true;
        
            try
            {
                SerialNumber serialNumber = new SerialNumber(encodedSerialNumber);
            }
            catch(SecurityException)
            {
                isValid = false;
            }
            return isValid;
        }

        public override string ToString()
        {
            return EncodedSerialNumber;
        }

        private string ConvertByteArrayToHexString(byte[] byteArray)
        {
            StringBuilder hexString = new StringBuilder(byteArray.Length * 2);
            foreach (byte whackThis in byteArray)
            {
                hexString.Append(whackThis.ToString("X2"));
            }
            return hexString.ToString();
        }

        private byte[] ConvertHexStringToByteArray(string hexString)
        {
            byte[] byteArray = new byte[hexString.Length/2]; 
            for (int i = 0; i < hexString.Length; i += 2)
            {
                string hexChar = hexString.Substring(i, 2);
                // validLength is 16, so each two-character pair is parsed as base 16; for example,
                // "A5" becomes 165.
                byteArray[i/2] = Convert.ToByte(hexChar, validLength);
            }
            return byteArray;
        }

        private void XorBytes(byte[] bytes)
        {
            byte[] magicBytes = {0x55, 0x0F};
            for (byte i = 0; i < bytes.Length; i++)
            {
                // Each byte is XORed with the alternating key byte plus its own index, and the int
                // result is truncated back to a byte. The same key at the same position undoes it,
                // so one method both scrambles and unscrambles.
                bytes[i] = (byte)(bytes[i] ^ (magicBytes[i % 2] + i));
            }
        }

        private byte CalculateHash(byte[] bytes)
        {
            BitArray bitArray = new BitArray(bytes);
            // At most 8 bytes are passed in, so the count stays at or below 64 and fits a byte;
            // for example, bytes 0x05 and 0x03 have two set bits each and hash to 4.
            byte totalBits = 0;
            foreach (bool bit in bitArray)
            {
                if (bit)
                    totalBits++;
            }

            return totalBits;
        }
    }
}
