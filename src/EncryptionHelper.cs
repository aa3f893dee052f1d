/*
 * Encrypts strings and files to raw bytes with AES, using a key and IV held in static fields, and
 * decrypts such bytes back to text. Encrypt and Decrypt first check the key and IV lengths, then
 * run a single TransformFinalBlock with the Aes defaults (CBC mode with PKCS7 padding), and
 * strings are converted as UTF-8. Every failure is logged, reported to the user through
 * App.MessageBoxHelper and then rethrown, so callers still receive the exception. EncryptFile
 * reads a text file, passes its content through Encrypt and writes the resulting bytes to the
 * output path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace IxnoVio
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// Both arrays come from UTF-8 strings, so their lengths are byte counts. The methods check
        /// them against 32, the AES-256 key size, and 16, one AES block.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("YOUR_32_BYTE_ENCRYPTION_KEY_HERE");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("YOUR_16_BYTE_IV_");

        public static byte[] Encrypt(string plainText)
        {
            try
            {
                // A length mismatch is logged, shown and thrown. The throw lands in this method's
                // own catch, which logs and shows the encryption error as well before rethrowing.
                if (Key.Length != 32)
                {
                    string errormsg = "The key must be 32 bytes long.";
                    App.LogMessage(errormsg);
                    // show messagebox
                    App.MessageBoxHelper.Show(
                        string.Format(System.Windows.Application.Current.TryFindResource("ErrorGeneral") as string ?? "Error: {0}", errormsg),
                        App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

                    throw new CryptographicException(errormsg);
                }
                if (IV.Length != 16)
                {
                    string errormsg = "The initialization vector (IV) must be 16 bytes long.";
                    App.LogMessage(errormsg);
                    // show messagebox
                    App.MessageBoxHelper.Show(
                        string.Format(System.Windows.Application.Current.TryFindResource("ErrorGeneral") as string ?? "Error: {0}", errormsg),
                        App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

                    throw new CryptographicException(errormsg);
                }

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;

                    // TransformFinalBlock encrypts the whole input in one call and adds padding.
                    // An empty string therefore yields one full 16-byte block, and 20 input bytes
                    // become 32.
                    using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Encrypt] Error during encryption: {ex.Message}");
                // show messagebox
                App.MessageBoxHelper.Show(
                    string.Format((System.Windows.Application.Current.TryFindResource("ErrorDuringEncryption") as string ?? "Error during encryption: {0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        /// <summary>
        /// Reverses Encrypt with the same key and IV. Input that is not a whole number of 16-byte
        /// blocks, or that has invalid padding, makes TransformFinalBlock throw. A null array fails
        /// on cipherText.Length inside the try. Both cases are logged, shown and rethrown.
        /// </summary>
        public static string Decrypt(byte[] cipherText)
        {
            try
            {
                if (Key.Length != 32)
                {
                    string errormsg = "The key must be 32 bytes long.";
                    App.LogMessage(errormsg);
                    // show messagebox
                    App.MessageBoxHelper.Show(
                        string.Format(System.Windows.Application.Current.TryFindResource("ErrorGeneral") as string ?? "Error: {0}", errormsg),
                        App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

                    throw new CryptographicException(errormsg);
                }
                if (IV.Length != 16)
                {
                    string errormsg = "The initialization vector (IV) must be 16 bytes long.";
                    App.LogMessage(errormsg);
                    // show messagebox
                    App.MessageBoxHelper.Show(
                        string.Format(System.Windows.Application.Current.TryFindResource("ErrorGeneral") as string ?? "Error: {0}", errormsg),
                        App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

                    throw new CryptographicException(errormsg);
                }

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;

                    using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                    {
                        byte[] decryptedBytes = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);
                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                App.LogMessage($"[Decrypt] ERROR during decryption: {ex.Message}");
                // show messagebox
                App.MessageBoxHelper.Show(
                    string.Format((System.Windows.Application.Current.TryFindResource("ErrorDuringDecryption") as string ?? "Error during decryption: {0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        /// <summary>
        /// The file is read before the key check, so a missing input file fails first. A wrong key
        /// length here only logs, shows a message and returns without writing anything. Errors
        /// inside Encrypt reach this catch after Encrypt has already shown its own message, so a
        /// second, file-specific message follows before the rethrow.
        /// </summary>
        public static void EncryptFile(string inputFilePath, string outputFilePath)
        {
            try
            {
                string plainText = System.IO.File.ReadAllText(inputFilePath);

                if(Key.Length != 32)
                {
                    string errormsg = "The key must be 32 bytes long.";
                    App.LogMessage(errormsg);
                    // show messagebox
                    App.MessageBoxHelper.Show(
                        string.Format(System.Windows.Application.Current.TryFindResource("ErrorGeneral") as string ?? "Error: {0}", errormsg),
                        App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                byte[] encryptedBytes = Encrypt(plainText);
                // WriteAllBytes creates the output file or overwrites an existing one.
                System.IO.File.WriteAllBytes(outputFilePath, encryptedBytes);

                App.LogMessage($"[EncryptFile] The file has been successfully encrypted and saved as {outputFilePath}.");
            }
            catch (Exception ex)
            {
                App.LogMessage($"[EncryptFile] ERROR during file encryption: {ex.Message}");
                // show messagebox
                App.MessageBoxHelper.Show(
                    string.Format((System.Windows.Application.Current.TryFindResource("ErrorDuringFileEncryption") as string ?? "Error during file encryption: {0}").Replace("\\n", Environment.NewLine), ex.Message),
                    App.AppName ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }
    }
}
