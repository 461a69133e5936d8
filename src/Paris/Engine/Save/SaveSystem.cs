/*
 * Serializes the save data into memory, encrypts it with AES in CBC mode when
 * SAVESYSTEM_ENCRYPT_SAVE is set, and writes the bytes to a file under the user's Personal
 * (documents) folder. Load reverses these steps: it reads the file, decrypts it, and hands the
 * bytes to m_saveData. Encrypt and Decrypt build the key and IV from the same fields in the same
 * way, so the two must stay in step for a file to round-trip. base.Save and base.Load run only
 * after the file work has completed without an early return.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Paris.Engine.Save
{
    public class SaveSystem : SaveSystemBase
    {
        /// <summary>
        /// Appends the formatted "/{0}/{1}/{2}" to the Personal folder, so CompanyName "C",
        /// GameName "G" and Filename "f" give "&lt;documents&gt;/C/G/f".
        /// </summary>
        string SavedGamePath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
            path += string.Format(SAVESYSTEM_PATH, CompanyName, GameName, Filename);
            return path;
        }
        protected byte[] Encrypt(byte[] i_mem)
        {
            byte[] Vector = Encoding.ASCII.GetBytes(SAVESYSTEM_VECTOR);
            byte[] Salt = Encoding.ASCII.GetBytes(SAVESYSTEM_SALT);

            PasswordDeriveBytes PassPhrase = new PasswordDeriveBytes(SAVESYSTEM_PASSPHRASE, Salt, SAVESYSTEM_HASH_ALGO, SAVESYSTEM_PASSWORD_ITER);
            // The key size is in bits and GetBytes takes bytes, so 256 / 8 = 32 bytes, an AES-256
            // key. The derivation is deterministic, and the matching call in Decrypt yields the
            // same key.
            byte[] Key = PassPhrase.GetBytes(SAVESYSTEM_KEY_SIZE / 8);

            RijndaelManaged Aes = new RijndaelManaged();
            Aes.Mode = CipherMode.CBC;

            // CBC needs an IV as long as the cipher block, which is 16 bytes for the default
            // Rijndael block size, so the vector string must encode to exactly 16 ASCII bytes.
            ICryptoTransform Encryptor = Aes.CreateEncryptor(Key, Vector);

            MemoryStream MemoryStream = new MemoryStream();
            CryptoStream CryptoStream = new CryptoStream(MemoryStream, Encryptor, CryptoStreamMode.Write);
            CryptoStream.Write(i_mem, 0, i_mem.Length);
            // FlushFinalBlock pads and writes the last block. Without it the final partial block
            // would be missing and the output could not be decrypted, so ToArray must come after
            // it.
            CryptoStream.FlushFinalBlock();
            byte[] Buffer = MemoryStream.ToArray();

            MemoryStream.Close();
            CryptoStream.Close();
            return Buffer;
        }
        protected byte[] Decrypt(byte[] i_mem)
        {
            byte[] Vector = Encoding.ASCII.GetBytes(SAVESYSTEM_VECTOR);
            byte[] Salt = Encoding.ASCII.GetBytes(SAVESYSTEM_SALT);

            PasswordDeriveBytes PassPhrase = new PasswordDeriveBytes(SAVESYSTEM_PASSPHRASE, Salt, SAVESYSTEM_HASH_ALGO, SAVESYSTEM_PASSWORD_ITER);
            byte[] Key = PassPhrase.GetBytes(SAVESYSTEM_KEY_SIZE / 8);

            RijndaelManaged Aes = new RijndaelManaged();
            Aes.Mode = CipherMode.CBC;

            ICryptoTransform Decryptor = Aes.CreateDecryptor(Key, Vector);

            MemoryStream MemoryStream = new MemoryStream(i_mem);
            CryptoStream CryptoStream = new CryptoStream(MemoryStream, Decryptor, CryptoStreamMode.Read);
            // Plaintext is never longer than its ciphertext, so a buffer of the input length is
            // big enough to hold the decrypted data.
            byte[] Buffer = new byte[i_mem.Length];
            CryptoStream.ReadAtLeast(Buffer, Buffer.Length, false);
            MemoryStream.Close();
            CryptoStream.Close();
            return Buffer;
        }
        protected override void Save()
        {
            MemoryStream Stream = new MemoryStream();
            BinaryWriter Writer = new BinaryWriter(Stream);
            // m_saveData writes into memory first, so encryption works on one complete byte array
            // rather than on the file stream.
            m_saveData.Write(Writer);
            byte[] Buffer = Stream.ToArray();
            Stream.Close();
            Writer.Close();

            if (SAVESYSTEM_ENCRYPT_SAVE)
            {
                Buffer = Encrypt(Buffer);
            }
            string path = SavedGamePath();

            // An existing file is deleted before File.Create. Otherwise CreateDirectory builds any
            // missing parent folders, and it does nothing for folders that already exist.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            else
            {
                // Try to create the directory.
                string directory = Path.GetDirectoryName(path);
                Directory.CreateDirectory(directory);
            }

            Stream FileStream = File.Create(path);
            BinaryWriter FileWriter = new BinaryWriter(FileStream);
            FileWriter.Write(Buffer);
            FileStream.Close();
            FileWriter.Close();

            base.Save();
        }
        protected override void Load()
        {
            string path = SavedGamePath();
            if (File.Exists(path))
            {
                try
                {
                    Stream Stream = File.Open(path, FileMode.Open);
                    BinaryReader Reader = new BinaryReader(Stream);

                    // The whole file is read in one call, with its length narrowed to int.
                    byte[] Buffer = Reader.ReadBytes((int)Reader.BaseStream.Length);
                    Stream.Close();
                    Reader.Close();

                    // This flag must match the one in force when the file was written. Decrypting
                    // plain data, or parsing encrypted data, throws, and the catch below handles
                    // it.
                    if (SAVESYSTEM_ENCRYPT_SAVE)
                    {
                        Buffer = Decrypt(Buffer);
                    }

                    MemoryStream MemoryStream = new MemoryStream(Buffer);
                    Reader = new BinaryReader(MemoryStream);
                    m_saveData.Read(Reader);
                    MemoryStream.Close();
                    Reader.Close();
                }
                catch (Exception e)
                {
                    // The read failed. Either 1) the file is corrupted, 2)
                    // the file was saved with a prior, incompatible version
                    // of the description, or 3) the storage device has been
                    // tampered with.
                    Console.WriteLine("Error - Loading saved game - " + e.Message);
                    // Returning here skips base.Load, so the base class never sees a load whose
                    // read failed.
                    return;
                }
            }
            else
            {
                // File does not exist
                return;
            }

            base.Load();
        }

        /// <summary>
        /// Encrypt and Decrypt both read these values. Changing any of them makes existing save
        /// files fail to load, and Load logs that failure and skips the file.
        /// </summary>
        bool SAVESYSTEM_ENCRYPT_SAVE = true;
        string SAVESYSTEM_PASSPHRASE = "PASSPHRASE_PLACEHOLDER";
        string SAVESYSTEM_SALT = "SALT_PLACEHOLDER";
        string SAVESYSTEM_HASH_ALGO = "SHA1";
        int SAVESYSTEM_PASSWORD_ITER = 2;
        string SAVESYSTEM_VECTOR = "IV_PLACEHOLDER16";
        int SAVESYSTEM_KEY_SIZE = 256;
        const string SAVESYSTEM_PATH = "/{0}/{1}/{2}";
    }
}
