/*
 * Declares the P/Invoke entry points of a native DAT utility library and a class that calls them.
 * CombineDats merges several DAT files into one output file stamped with the identifiers from a
 * DatInfo. ConvertConfigToDatFiles turns a configuration file plus a firmware DAT file into DAT
 * files, then reads back the product ID, EC level and file list that the native side writes into
 * buffers the caller supplies. Both methods treat a native return of 1 as success and turn any
 * other code or a managed exception into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using System.Linq;

namespace RFIDReaderTool.ConfigSettings
{
    internal class NativeMethods
    {
        #region Native Functions
        /// <summary>
        /// Strings go to native code as ANSI. With best-fit mapping off, a character that has no
        /// ANSI form becomes '?' instead of a look-alike character.
        /// </summary>
        [DllImport("FCDatUtil.dll", CharSet = CharSet.Ansi, BestFitMapping = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CombineDatFiles([MarshalAs(UnmanagedType.LPStr)] String dvNum,
            [MarshalAs(UnmanagedType.LPStr)] String ecLevel,
            [MarshalAs(UnmanagedType.LPStr)] String TLRN,
            [MarshalAs(UnmanagedType.LPStr)] String outputDatFile,
            Int32 inDatFileCount,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] String[] inDatFileList);

        /// <summary>
        /// The four StringBuilder arguments are output buffers that the native code fills, each
        /// created with MaxDatInfoChars capacity.
        /// </summary>
        [DllImport("FCDatUtil.dll", CharSet = CharSet.Ansi, BestFitMapping = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConfigToDatFiles([MarshalAs(UnmanagedType.LPStr)] String inputConfigFile,
            [MarshalAs(UnmanagedType.LPStr)] String inputFirmwareDatFile,
            StringBuilder productId,
            StringBuilder ecLevel,
            StringBuilder outputDatFiles,
            StringBuilder scCount);
        #endregion  Native Functions
    }
    public class DATProcessor
    {
        #region Declarations
        /// <summary>
        /// Capacity, in characters, of each output buffer passed to ConfigToDatFiles.
        /// </summary>
        private const int MaxDatInfoChars = 10000;
        /// <summary>
        /// Native success value; any other return code is treated as failure.
        /// </summary>
        private const int TRUE = 1;
        private const int FALSE = 0;
        #endregion Declarations
        public bool CombineDats(string[] inputDatFileList, string outputDatFile, DatInfo datInfo)
        {
            try
            {
                int scDatFileCount = inputDatFileList.Length;
                // The path array and its length are passed together, and the identifiers come from
                // datInfo. A null datInfo or null list throws, which the catch turns into false.
                Int32 result = NativeMethods.CombineDatFiles(datInfo.PIDValue, datInfo.ECLevel, datInfo.TLRN, outputDatFile, scDatFileCount, inputDatFileList);
                if (result != TRUE)
                {
                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                // Exceptions, including a missing native library, are written to the console and
                // reported as false.
                Console.WriteLine(ex.ToString());
            }

            return false;
        }

        public bool ConvertConfigToDatFiles(string configFile, string firmwareFile, out string outputProductId, out string outputECLevel, ref List<string> outputDatFiles)
        {
            outputProductId = "";
            outputECLevel = "";
            try
            {
                // The caller's list is cleared first. On success it is replaced with a new list,
                // so the reference passed in no longer holds the result.
                outputDatFiles.Clear();
                StringBuilder scDatCount = new StringBuilder(MaxDatInfoChars);
                StringBuilder scDatFiles = new StringBuilder(MaxDatInfoChars);
                StringBuilder scProductId = new StringBuilder(MaxDatInfoChars);
                StringBuilder scECLevel = new StringBuilder(MaxDatInfoChars);

                // Missing input files are reported in a message box and return false before the
                // native call.
                if (!File.Exists(configFile))
                {
                    MessageBox.Show("Invalid config file selected");
                    return false;
                }
                if (!File.Exists(firmwareFile))
                {
                    MessageBox.Show("Invalid firmware file selected");
                    return false;
                }
                Int32 result = NativeMethods.ConfigToDatFiles(configFile, firmwareFile, scProductId, scECLevel, scDatFiles, scDatCount);
                if (result != TRUE)
                {
                    return false;
                }

                // A count that is not numeric makes int.Parse throw FormatException, which the
                // catch turns into false.
                Int32 scDatFileCount = int.Parse(scDatCount.ToString());
                // The native file list is comma separated: "a.dat,b.dat" becomes two entries, and
                // an empty string becomes one empty entry.
                outputDatFiles = scDatFiles.ToString().Split(',').ToList();
                outputProductId = scProductId.ToString();
                outputECLevel = scECLevel.ToString();
                return true;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return false;
        }

    }
}
