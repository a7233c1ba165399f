using System;
using System.Runtime.Serialization;
using RFIDReaderTool.Common.Model;
using Xunit;

namespace RFIDReaderTool.Tests
{
    public class ProgramStartTests
    {
        // Previously connected readers: readers.dat is read back through the exe's CustomBinder,
        // which takes the program's reader types and refuses any other type in the file.
        [Fact]
        public void ReadersFileBinderTakesReaderTypesAndRefusesOthers()
        {
            Type binderType = System.Reflection.Assembly.Load("RFIDReaderToolUI").GetType("RFIDReaderTool.CustomBinder");
            SerializationBinder binder = (SerializationBinder)Activator.CreateInstance(binderType);
            Type readerConfig = typeof(ReaderConfig);

            Assert.Equal(readerConfig, binder.BindToType(readerConfig.Assembly.FullName, readerConfig.FullName));
            Assert.Throws<SerializationException>(() => binder.BindToType(typeof(object).Assembly.FullName, "System.IO.FileInfo"));
        }
    }
}
