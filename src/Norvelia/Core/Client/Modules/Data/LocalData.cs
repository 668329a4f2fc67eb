/*
 * Keeps containers as encrypted files under Unity's persistentDataPath, one file per combination
 * of container, user and application. Each file name is derived from the concatenated key by a
 * Guard helper and given the extension "kiz". Saving turns the object into UTF-8 text through
 * Manager.Serialize, then encrypts it with AES, using a key and IV derived from _pw and _salt.
 * Loading reverses those steps. OnLoad must run before any save or load, because it sets _pw from
 * the application id. Every handler is called synchronously, before the method returns.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Utilities;
using static Norvelia.Data;

namespace Norvelia.Core.Client.Modules.Data
{
    public partial class LocalData : IData, IModule
    {
        /// <summary>
        /// The password for key derivation. It stays empty until OnLoad fills it, and OnLoad only
        /// fills it once.
        /// </summary>
        private string _pw = string.Empty;
        private byte[] _salt = System.Text.Encoding.ASCII.GetBytes("REPLACE_WITH_SALT");

        DataTypes IData.Type { get { return DataTypes.Local; } }

        #region Containers

        /// <summary>
        /// Reads and decrypts the file for this container, user and application. For example,
        /// container "save", user "u1" and application "app" give the key "saveu1app", which is
        /// then turned into the file name. A missing or empty file leaves data null; Decrypt and
        /// Deserialize both pass null through, so the handler gets null. Only the file read is
        /// inside the try block.
        /// </summary>
        public void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class
        {
            byte[] data = null;

            var fileKey = $"{container}{userId}{applicationId}";
            var filepath = string.Format(
                "{0}/{1}.{2}",
                UnityEngine.Application.persistentDataPath,
                Guard.ObfuscateStringAlpha(fileKey, fileKey.Length),
                "kiz");

            if (File.Exists(filepath))
            {
                try
                {
                    data = File.ReadAllBytes(filepath);
                }
                catch (Exception exp)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to load container [{0}] Error:[{1}]", container, exp.ToString());
                }
            }

            if (responseHandler != null)
            {
                responseHandler(container, Deserialize<T>(Decrypt(data)));
            }
        }

        public void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            LoadContainer(Utils.LocalUserId, Manager.Settings.ApplicationId, container, responseHandler);
        }

        /// <summary>
        /// Metadata containers use an empty user id, so their file key is just the container name
        /// followed by the application id.
        /// </summary>
        public void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            LoadContainer(string.Empty, Manager.Settings.ApplicationId, container, responseHandler);
        }

        /// <summary>
        /// Always writes under Utils.LocalUserId, so only the two-argument LoadContainer reads the
        /// result back; there is no write path for metadata or other-user keys. A null data object
        /// serializes to null and makes File.WriteAllBytes throw, which is caught here, so the
        /// handler is told false.
        /// </summary>
        public void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
        {
            var result = false;
            var fileKey = $"{container}{Utils.LocalUserId}{Manager.Settings.ApplicationId}";
            var filepath = string.Format(
                "{0}/{1}.{2}",
                UnityEngine.Application.persistentDataPath,
                Guard.ObfuscateStringAlpha(fileKey, fileKey.Length),
                "kiz");

            try
            {
                UnityEngine.Debug.LogFormat("Saving data for container [{0}] to [{1}]", container, filepath);
                File.WriteAllBytes(filepath, Encrypt(Serialize(data)));
                result = true;
            }
            catch (Exception exp)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to save container [{0}] Error:[{1}]", container, exp.ToString());
            }

            if (responseHandler != null)
            {
                responseHandler(container, result);
            }
        }

        public void DeleteContainer(string container, Action<string, bool> responseHandler)
        {
            // Starts as true, so deleting a file that does not exist still reports success; it
            // becomes false only when File.Delete throws.
            var result = true;
            var fileKey = $"{container}{Utils.LocalUserId}{Manager.Settings.ApplicationId}";
            var filepath = string.Format(
                "{0}/{1}.{2}",
                UnityEngine.Application.persistentDataPath,
                Guard.ObfuscateStringAlpha(fileKey, fileKey.Length),
                "kiz");

            if (File.Exists(filepath))
            {
                try
                {
                    File.Delete(filepath);
                }
                catch (Exception exp)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to delete container [{0}] Error:[{1}]", container, exp.ToString());
                    result = false;
                }
            }

            if (responseHandler != null)
            {
                responseHandler(container, result);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The password is derived from the application id, so a file can only be decrypted while
        /// the same application id is configured as when it was written.
        /// </summary>
        public void OnLoad()
        {
            if (_pw.Length == 0)
            {
                _pw = Guard.ObfuscateString(Manager.Settings.ApplicationId, Manager.Settings.ApplicationId.Length);
            }
        }

        public void OnUnload()
        {
        }

        private byte[] Encrypt(byte[] input)
        {
            if (input == null || input.Length == 0)
            {
                return null;
            }

            // Rfc2898DeriveBytes hands out one continuous stream of bytes. The key is taken first
            // (KeySize / 8, which is 32 bytes for AesManaged's default 256-bit key), then the IV
            // (BlockSize / 8, which is 16 bytes). Decrypt has to repeat this exact order to get
            // the same key and IV.
            var pdb = new Rfc2898DeriveBytes(_pw, _salt);
            using (var ms = new MemoryStream())
            {
                var alg = new AesManaged();
                alg.Key = pdb.GetBytes(alg.KeySize / 8);
                alg.IV = pdb.GetBytes(alg.BlockSize / 8);
                // Disposing the CryptoStream writes out the final padded block, so ms is read only
                // after the using block has closed.
                using (var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                return ms.ToArray();
            }
        }

        private byte[] Decrypt(byte[] input)
        {
            // Null or empty input gives null rather than an empty array, which lets LoadContainer
            // pass "no file" straight through to Deserialize.
            if (input == null || input.Length == 0)
            {
                return null;
            }

            var pdb = new Rfc2898DeriveBytes(_pw, _salt);
            using (var ms = new MemoryStream())
            {
                var alg = new AesManaged();
                alg.Key = pdb.GetBytes(alg.KeySize / 8);
                alg.IV = pdb.GetBytes(alg.BlockSize / 8);
                // A decryptor in write mode sends the plaintext into ms. The padding is checked
                // when the stream is disposed at the end of this block.
                using (var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                return ms.ToArray();
            }
        }

        private byte[] Serialize<T>(T obj) where T : class
        {
            if (obj == null)
            {
                return null;
            }
            // The JSON-style text from Manager.Serialize is turned into UTF-8 bytes here, and
            // Deserialize decodes it the same way.
            return Encoding.UTF8.GetBytes(Manager.Serialize(obj));
        }

        private T Deserialize<T>(byte[] data) where T : class
        {
            if (data == null)
            {
                return null;
            }
            return Manager.Deserialize<T>(Encoding.UTF8.GetString(data));
        }

        #endregion
    }
}
