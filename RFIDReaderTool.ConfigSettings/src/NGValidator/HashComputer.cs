/*
 * Computes MD5 digests and returns them as lowercase hex strings, for a string, for a byte array,
 * or for a whole directory tree. GetRootHash feeds every file under the root into a single
 * incremental MD5: first its relative path, lowercased, then its contents. Files go in sorted path
 * order, so the result depends only on names and bytes. The three methods share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RFIDReaderTool.ConfigSettings.NGValidator
{
    public class HashComputer
    {
        /// <summary>
        /// The text is encoded with code page 1252 before hashing, so the same string encoded
        /// another way gives a different digest.
        /// </summary>
        public static string GetHash(string text)
        {
            MD5 md5 = MD5.Create();
            byte[] hashBytes = md5.ComputeHash(Encoding.GetEncoding(1252).GetBytes(text));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, giving a 32-character result
                // for the 16-byte MD5.
                sb.Append(hashBytes[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The relative path is taken by skipping rootPath plus one separator character, so
        /// rootPath is expected without a trailing separator.
        /// </summary>
        public static string GetRootHash(string rootPath)
        {
            // Sorting fixes the order in which files enter the hash, so the same tree gives the
            // same digest whatever order the file system lists it in.
            List<string> fileNames = Directory.GetFiles(rootPath, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToList();

            MD5 md5 = MD5.Create();

            for (int i = 0; i < fileNames.Count; i++)
            {
                string file = fileNames[i];

                // hash path
                string relativePath = file.Substring(rootPath.Length + 1);
                // Lowercasing the path makes the digest ignore differences in file name case.
                byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
                md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                // hash contents
                byte[] contentBytes = File.ReadAllBytes(file);
                // The last file must go through TransformFinalBlock, or md5.Hash is not available
                // at the end.
                if (i == fileNames.Count - 1)
                    md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                else
                    md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
            }

            // An empty tree still needs a final block, which yields the MD5 of empty input.
            if (fileNames.Count == 0)
                md5.TransformFinalBlock(new byte[0], 0, 0);

            // BitConverter gives "AB-CD-…". Removing the dashes and lowercasing matches the format
            // of the GetHash overloads.
            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Same hex formatting as the string overload, applied to the raw bytes without any
        /// encoding step.
        /// </summary>
        public static string GetHash(byte[] bytesInFile)
        {
            MD5 md5 = MD5.Create();
            byte[] hashBytes = md5.ComputeHash(bytesInFile);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }

            return sb.ToString();
        }


    }
}
