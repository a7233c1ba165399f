using System.Runtime.CompilerServices;

// Several view models are internal; the tests reach them directly.
[assembly: InternalsVisibleTo("RFIDReaderTool.Tests")]
