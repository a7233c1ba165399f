/*
 * Seals XML definition files with hash elements and checks them. A self-hash element holds a hash
 * of the rest of the document combined with a hash of a program constant; a root-hash element
 * holds what the inherited GetRootHash computes from a given path. All public methods share one
 * static document. Each one takes the lock, reloads the file into _xmlDoc and then runs private
 * helpers that read and change that document, so the helpers must only run after LoadXmlDoc inside
 * the lock.
 */
using System;
using System.Xml;
using System.IO;

namespace RFIDReaderTool.ConfigSettings.NGValidator
{
    public class Validator : HashComputer
    {
        private static readonly String hashNodeName = "self-hash";
        private static readonly String programConstant = "PROGRAM_CONSTANT_PLACEHOLDER";
        private static readonly String rootPluginFolderHash = "root-hash";

        /// <summary>
        /// Replaced on every load, even a failed one; the check methods edit it only in memory and
        /// never save it.
        /// </summary>
        private static XmlDocument _xmlDoc;

        /// <summary>
        /// Serializes all public methods, since each one replaces and edits _xmlDoc.
        /// </summary>
        private static object lockObject = new object();

        /**
         * Self-addition and Save XML Hash
         */
        public static bool AddSelfHash(String pathToXmlFile)
        {
            // An existing self-hash is replaced, not duplicated. The hash covers any root-hash
            // element present at that moment, so adding or changing a root-hash afterwards changes
            // what CheckValidity hashes.
            lock (lockObject)
            {
                bool result = false;

                if (LoadXmlDoc(pathToXmlFile))
                {
                    if (AddHash())
                    {
                        try
                        {
                            _xmlDoc.Save(pathToXmlFile);
                            result = true;
                        }
                        catch (XmlException xmle)
                        {
                            Console.WriteLine(xmle.Message);
                            // An XmlException from the save is rethrown and missing write access
                            // only returns false; other save errors, such as an IOException, pass
                            // to the caller.
                            throw;
                        }
                        catch (UnauthorizedAccessException ua)
                        {
                            Console.WriteLine(ua.Message);
                            result = false;
                        }
                    }
                }

                return result;
            }
        }


        public static bool AddRootHash(String pathToXmlFile, String rootPath)
        {
            lock (lockObject)
            {
                bool result = false;

                if (LoadXmlDoc(pathToXmlFile))
                {
                    // The stored root hash is computed from rootPath alone, not from the document;
                    // an existing root-hash element is replaced.
                    if (AddRootHash(rootPath))
                    {
                        try
                        {
                            _xmlDoc.Save(pathToXmlFile);
                            result = true;
                        }
                        catch (XmlException xmle)
                        {
                            Console.WriteLine(xmle.Message);
                            throw;
                        }
                        catch (UnauthorizedAccessException ua)
                        {
                            Console.WriteLine(ua.Message);
                            result = false;
                        }
                    }
                }

                return result;
            }
        }


        public static bool CheckRootValidity(String pathToXmlFile, String rootPath)
        {
            lock (lockObject)
            {
                if (LoadXmlDoc(pathToXmlFile))
                {
                    if (ValidateRoot(rootPath))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        
        /// <summary>
        /// Needs an existing root-hash element. Both hash elements are removed from the in-memory
        /// document before comparing, which leaves the file untouched. A null computed hash shows
        /// up as a NullReferenceException in Equals and yields false.
        /// </summary>
        private static bool ValidateRoot(String rootPath)
        {
            bool result = false;
            try
            {
                XmlNode tempHashNode = GetRootPluginHashNode();
                if (tempHashNode != null)
                {
                    if (ComputeValidatingRootHash(rootPath).Equals(tempHashNode.InnerText))
                    {
                        result = true;
                    }
                }
            }
            catch (NullReferenceException npe)
            {
                Console.WriteLine(npe.Message);
            }

            return result;
        }

        /**
        * Validate Self XML Status, Returning Bool
        */
        public static bool CheckValidity(String pathToXmlFile)
        {
            lock (lockObject)
            {
                if (LoadXmlDoc(pathToXmlFile))
                {
                    if (Validate())
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /**
         * Load XML Document
         */
        private static bool LoadXmlDoc(String path)
        {
            bool result = false;
            // A failed read or parse is printed and returns false, leaving an empty document in
            // _xmlDoc.
            _xmlDoc = new XmlDocument();

            try
            {
                String inputString = File.ReadAllText(path);
                _xmlDoc.LoadXml(inputString);
                result = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return result;
        }

        /**
         * Hash Compute - Reside in HashComputer.cs
         */
        private static String ComputeHash()
        {
            //Remove current /node/hash if exist
            XmlNode tempHashNode = GetHashNode();
            if (tempHashNode != null)
            {
                // SelectSingleNode finds the first self-hash anywhere in the document, but
                // RemoveChild works only on a direct child of the root element, which is where
                // AddHash places it.
                _xmlDoc.DocumentElement.RemoveChild(tempHashNode);
            }

            //Do computation using the new xml doc
            return GetHash(_xmlDoc.InnerXml + GetHash(programConstant));
        }
        private static String ComputeRootHash(String rootPath)
        {
            //Remove current Root_Plugin_folder hash if exist
            XmlNode tempHashNode = GetRootPluginHashNode();
            if (tempHashNode != null)
            {
                _xmlDoc.DocumentElement.RemoveChild(tempHashNode);
            }

            //Do computation using the new xml doc
            return GetRootHash(rootPath);
        }
        /// <summary>
        /// Both elements are looked up before either is removed; the removals do not affect the
        /// result, which comes from rootPath alone.
        /// </summary>
        private static String ComputeValidatingRootHash(String rootPath)
        {
            XmlNode tempRootHashNode = GetRootPluginHashNode();
            XmlNode tempHashNode = GetHashNode();
            //Remove current Root_Plugin_folder hash if exist
            if (tempRootHashNode != null)
            {
                _xmlDoc.DocumentElement.RemoveChild(tempRootHashNode);
            }
            //Remove current self-hash Hash if exist
            if (tempHashNode != null)
            {
                _xmlDoc.DocumentElement.RemoveChild(tempHashNode);
            }

            //Do computation using the new xml doc
            return GetRootHash(rootPath);
        }
        /**
         * Add Hash in XML Doc
         */
        private static bool AddHash()
        {
            // Appends the new self-hash as the last child of the root element, so resealing keeps
            // the other nodes in their order.
            bool result = false;
            String docHash = ComputeHash();
            if (docHash != null)
            {
                XmlNode rootNode = _xmlDoc.DocumentElement;
                XmlElement elem = _xmlDoc.CreateElement(hashNodeName);
                elem.InnerText = docHash;
                try
                {
                    rootNode.AppendChild(elem);
                    result = true;
                }
                catch (ArgumentException ae)
                {
                    Console.WriteLine(ae.Message);
                    throw;
                }
                catch (InvalidOperationException ioe)
                {
                    Console.WriteLine(ioe.Message);
                    throw;
                }
            }

            return result;
        }
        private static bool AddRootHash(String rootPath)
        {
            bool result = false;
            String rootHash = ComputeRootHash(rootPath);
            // A null hash skips appending, so the public caller returns false without saving.
            if (rootHash != null)
            {
                XmlNode rootNode = _xmlDoc.DocumentElement;
                XmlElement elem = _xmlDoc.CreateElement(rootPluginFolderHash);
                elem.InnerText = rootHash;
                try
                {
                    rootNode.AppendChild(elem);
                    result = true;
                }
                catch (ArgumentException ae)
                {
                    Console.WriteLine(ae.Message);
                    throw;
                }
                catch (InvalidOperationException ioe)
                {
                    Console.WriteLine(ioe.Message);
                    throw;
                }
            }

            return result;
        }

        /**
         * Get self-hash node
         */
        private static XmlNode GetHashNode()
        {
            try
            {
                // Returns the first match in document order, or null when there is none.
                return _xmlDoc.SelectSingleNode("//"+hashNodeName);
            }
            catch (System.Xml.XPath.XPathException xpe)
            {
                Console.WriteLine(xpe.Message);
                throw;
            }
        }
        
        private static XmlNode GetRootPluginHashNode()
        {
            try
            {
                return _xmlDoc.SelectSingleNode("//" + rootPluginFolderHash);
            }
            catch (System.Xml.XPath.XPathException xpe)
            {
                Console.WriteLine(xpe.Message);
                throw;
            }
        }

        /**
         * Validate XML documents
         */
        private static bool Validate()
        {
            // Runs after LoadXmlDoc: it removes the stored self-hash, rehashes the remaining
            // document and compares the texts exactly, and a missing element gives false.
            // DiscoverPlugIns calls CheckValidity on every file in a plug-in folder, so files that
            // are not XML fail at the load step.
            bool result = false;
            try
            {
                XmlNode tempHashNode = GetHashNode();
                if (tempHashNode != null)
                {
                    if (ComputeHash().Equals(tempHashNode.InnerText))
                    {
                        result = true;
                    }
                }
            }
            catch (NullReferenceException npe)
            {
                Console.WriteLine(npe.Message);
            }

            return result;
        }
    }
}
