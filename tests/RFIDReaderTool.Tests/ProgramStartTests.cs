/*
 * Serializes a list holding one serial-port reader and one handheld reader into memory with
 * BinaryFormatter. It then reads the list back through the binder type loaded by reflection from
 * the RFIDReaderToolUI assembly. The test checks that the host names return in order and that the
 * binder throws for a System.IO.FileInfo request.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RFIDReaderTool.Common.Model;
using Xunit;

namespace RFIDReaderTool.Tests
{
    public class ProgramStartTests
    {
        // Previously connected readers: readers.dat, holding a fixed and a handheld reader, is read
        // back through the exe's CustomBinder, which refuses any other type in the file.
        [Fact]
        public void ReadersFileWithAFixedAndAHandheldReaderLoadsBack()
        {
            Type binderType = System.Reflection.Assembly.Load("RFIDReaderToolUI").GetType("RFIDReaderTool.CustomBinder");
            SerializationBinder binder = (SerializationBinder)Activator.CreateInstance(binderType);
            ObservableList<ReaderEx> readers = new ObservableList<ReaderEx>();
            readers.Add(new RFIDReaderEx("COM7", rfid.api.SUPPORTED_BAUDRATE.BAUDRATE_921600));
            readers.Add(new HHReaderEx { HostName = "RFD4031-G10B700-US" });
            MemoryStream file = new MemoryStream();
            new BinaryFormatter().Serialize(file, readers);
            // Rewinds the stream so Deserialize starts at the first byte; left at the end, it
            // would find no data to read.
            file.Position = 0;

            ObservableList<ReaderEx> loaded = (ObservableList<ReaderEx>)new BinaryFormatter { Binder = binder }.Deserialize(file);
            // The first reader's expected host name is the port string given to its constructor.
            Assert.Equal(new[] { "COM7", "RFD4031-G10B700-US" }, loaded.Select(r => r.HostName));
            Assert.Throws<SerializationException>(() => binder.BindToType(typeof(object).Assembly.FullName, "System.IO.FileInfo"));
        }
    }
}
