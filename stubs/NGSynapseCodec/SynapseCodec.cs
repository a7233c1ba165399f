// Stand-in for the outside library NGSynapseCodec, the codec of the cable-settings ("Synapse")
// buffer: a text of space-separated "0xNN" bytes whose parameters sit in bit fields that the
// metadata file describes per version and cable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NGSynapseCodec
{
    public class SynapseParameter
    {
        public int ID { get; set; }
        public int StartByteIndex { get; set; }
        public int StartBitOffset { get; set; }
        public int LengthInBits { get; set; }
    }

    public class SynapseCable
    {
        public string Id { get; set; }
        public SynapseParameter[] SynapseParameters { get; set; }
    }

    public class SynapseVersion
    {
        public string Version { get; set; }
        public SynapseCable[] SynapseCables { get; set; }
    }

    public class SynapseBufferMetaData
    {
        public SynapseVersion[] SynapseVersions { get; set; }
    }

    public class BufferDecodingFailedException : Exception
    {
        public BufferDecodingFailedException(string message) : base(message) { }
    }

    public class SynapseCodec
    {
        private const int BUFFER_LENGTH = 80;

        public SynapseBufferMetaData MetaObject { get; }

        /// <summary>
        /// Reads the metadata XML: SynapseBufferMeta/SynapseVersion@Version/SynapseCable@Id/
        /// SynapseParameter@ID@StartByteIndex@StartBitOffset@LengthInBits. A missing file throws.
        /// </summary>
        public SynapseCodec(string metaXmlPath)
        {
            XElement root = XDocument.Load(metaXmlPath).Root;
            MetaObject = new SynapseBufferMetaData
            {
                SynapseVersions = root.Elements("SynapseVersion").Select(v => new SynapseVersion
                {
                    Version = (string)v.Attribute("Version"),
                    SynapseCables = v.Elements("SynapseCable").Select(c => new SynapseCable
                    {
                        Id = (string)c.Attribute("Id"),
                        SynapseParameters = c.Elements("SynapseParameter").Select(p => new SynapseParameter
                        {
                            ID = (int)p.Attribute("ID"),
                            StartByteIndex = (int)p.Attribute("StartByteIndex"),
                            StartBitOffset = (int)p.Attribute("StartBitOffset"),
                            LengthInBits = (int)p.Attribute("LengthInBits")
                        }).ToArray()
                    }).ToArray()
                }).ToArray()
            };
        }

        /// <summary>Reads every parameter of the version out of the buffer, as decimal text.</summary>
        public Dictionary<int, string> GetCableConfiguration(string buffer, string version)
        {
            byte[] bytes;
            try
            {
                bytes = buffer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Convert.ToByte(t, 16)).ToArray();
            }
            catch (Exception ex)
            {
                throw new BufferDecodingFailedException(ex.Message);
            }
            var result = new Dictionary<int, string>();
            foreach (SynapseParameter p in Parameters(version))
            {
                long value = 0;
                for (int bit = 0; bit < p.LengthInBits; bit++)
                {
                    int pos = p.StartByteIndex * 8 + p.StartBitOffset + bit;
                    if (pos / 8 >= bytes.Length)
                        throw new BufferDecodingFailedException("Buffer too short for parameter " + p.ID);
                    value = (value << 1) | (uint)((bytes[pos / 8] >> (7 - pos % 8)) & 1);
                }
                result[p.ID] = value.ToString();
            }
            return result;
        }

        /// <summary>Writes the given parameters into an 80-byte buffer; unknown IDs are left out.</summary>
        public string GetSynapseBuffer(Dictionary<int, string> parameters, string version)
        {
            var bytes = new byte[BUFFER_LENGTH];
            foreach (SynapseParameter p in Parameters(version).Where(p => parameters.ContainsKey(p.ID)))
            {
                long value = long.Parse(parameters[p.ID]);
                for (int bit = 0; bit < p.LengthInBits; bit++)
                {
                    int pos = p.StartByteIndex * 8 + p.StartBitOffset + bit;
                    if (((value >> (p.LengthInBits - 1 - bit)) & 1) != 0)
                        bytes[pos / 8] |= (byte)(0x80 >> (pos % 8));
                }
            }
            return string.Join(" ", bytes.Select(b => "0x" + b.ToString("x2")));
        }

        private IEnumerable<SynapseParameter> Parameters(string version)
        {
            return MetaObject.SynapseVersions.Where(v => v.Version == version).SelectMany(v => v.SynapseCables).SelectMany(c => c.SynapseParameters);
        }
    }
}
