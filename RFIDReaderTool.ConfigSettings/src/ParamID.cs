/*
 * Gives symbolic names to integer parameter identifiers, so other code can refer to symbology
 * switches, lengths, beeper and imaging options, Bluetooth settings and RFID select filters by
 * name instead of by raw number. Every member carries an explicit value, and the values rise in
 * declaration order, never repeat and leave many gaps. The enum holds no behaviour: moving between
 * a member and its number is a plain cast in either direction.
 */
namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// The underlying type is int, which holds the largest value here (36002). Because
    /// default(ParamID) is 0, an unassigned field or array slot reads as Code39 rather than as "no
    /// parameter". Casting an int that matches no member, such as 32 or 33, still succeeds and
    /// yields an unnamed value whose ToString is just the digits; Enum.IsDefined(typeof(ParamID),
    /// n) tells such a value apart from a listed one.
    /// </summary>
    public enum ParamID
    {
        /// <summary>
        /// The first seventeen members fill the unbroken run 0 to 16, so within that range the
        /// numeric value equals the member's position in the list.
        /// </summary>
        Code39 = 0,

        UPCA = 1,

        UPCE = 2,

        EAN13_JAN13 = 3,

        EAN8_JAN8 = 4,

        Discrete2of5 = 5,

        Interleaved2of5 = 6,

        Codabar = 7,

        Code128 = 8,

        Code93 = 9,

        Code11 = 10,

        MSI = 11,

        UPCE1 = 12,

        TriopticCode39 = 13,

        UCC_EAN128 = 14,

        PDF = 15,

        UPC_EAN_JANSupplementals = 16,

        Code39FullASCIIConversion = 17,

        /// <summary>
        /// The Length1 and Length2 members pair up on consecutive numbers from 18 to 31: in this
        /// range each Length1 is even and its Length2 is the next odd number, for example Code39 at
        /// 18/19 and MSI at 30/31. Code128Length1/2 (209/210) and Matrix2of5Length1/2 (619/620)
        /// keep the same adjacent-pair shape further down.
        /// </summary>
        LengthforCode39Length1 = 18,

        LengthforCode39Length2 = 19,

        LengthforD2of5Length1 = 20,

        LengthforD2of5Length2 = 21,

        LengthforI2of5Length1 = 22,

        LengthforI2of5Length2 = 23,

        LengthforCodabarLength1 = 24,

        LengthforCodabarLength2 = 25,

        LengthforCode93Length1 = 26,

        LengthforCode93Length2 = 27,

        LengthforCode11Length1 = 28,

        LengthforCode11Length2 = 29,

        LengthforMSILength1 = 30,

        LengthforMSILength2 = 31,

        /// <summary>
        /// Numbering jumps from 31 to 34 here, so 32 and 33 have no member; a number in such a gap
        /// still casts to an unnamed ParamID instead of failing.
        /// </summary>
        UPCAPreamble = 34,

        UPCEPreamble = 35,

        UPCE1Preamble = 36,

        ConvertUPCEtoA = 37,

        ConvertUPCE1toA = 38,

        EAN8_JAN8Extend = 39,

        TransmitUPCACheckDigit = 40,

        TransmitUPCECheckDigit = 41,

        TransmitUPCE1CheckDigit = 42,

        TransmitCode39CheckDigit = 43,

        TransmitI2of5CheckDigit = 44,

        TransmitCodeId = 45,

        TransmitMSICheckDigit = 46,

        TransmitCode11CheckDigit = 47,

        Code39CheckDigitVerification = 48,

        I2of5CheckDigitVerification = 49,

        MSICheckDigits = 50,

        MSICheckDigitAlgorithm = 51,

        Code11CheckDigitVerification = 52,

        UPC_EANRandomWeightCheckDigit = 53,

        CLSIEditing = 54,

        NOTISEditing = 55,

        BeepAfterGoodDecode = 56,

        /// <summary>
        /// Values 57 to 66 are unused. From this point the numbers are sparse, so adding one to a
        /// member does not in general give the next member.
        /// </summary>
        BidirectionalRedundancy = 67,

        UPC_EANLinearDecode = 68,

        UPC_EANLinearSupplementals = 69,

        Code39Stitching = 70,

        Code128Stitching = 72,

        UPCHalfBlockStitching = 74,

        UPCStitchingLevel = 75,

        SecurityLevel = 77,

        RedundancyLevel = 78,

        UPC_EAN_JANSupplementalRedundancy = 80,

        ConvertI2of5toEAN13 = 82,

        BooklandEAN = 83,

        ISBT128 = 84,

        UCCCouponExtendedCode = 85,

        ConvertCode39toCode32 = 86,

        USPost1 = 89,

        USPost2 = 90,

        UKPost = 91,

        Signature = 93,

        TransmitNoReadMessage = 94,

        USPostParity = 95,

        UKPostParity = 96,

        /// <summary>
        /// KeyCategory1 to 6 sit at 98 to 103 and KeyValue1 to 6 at 104 to 109, so index n maps to
        /// 97 + n and 103 + n; for n = 4 that gives 101 and 107, and the two blocks are always six
        /// apart.
        /// </summary>
        KeyCategory1 = 98,

        KeyCategory2 = 99,

        KeyCategory3 = 100,

        KeyCategory4 = 101,

        KeyCategory5 = 102,

        KeyCategory6 = 103,

        KeyValue1 = 104,

        KeyValue2 = 105,

        KeyValue3 = 106,

        KeyValue4 = 107,

        KeyValue5 = 108,

        KeyValue6 = 109,

        PauseDuration = 111,

        BufferCode39 = 113,

        EAN128Emulation = 123,

        PowerMode = 128,

        SynapseBuffer = 135,

        LaserOnTime = 136,

        TimeoutBetweenSameSymbols = 137,

        TriggerMode = 138,

        BeeperVolume = 140,

        TimeoutBetweenDifferentSymbols = 144,

        BeeperTone = 145,

        TimeDelayToLowPower = 146,

        TransmitAsCodewords = 175,

        TransmitMacroPDFHeader = 184,

        TransmitUnknownCodewords = 186,

        MacroPDFTransmitMode = 188,

        Code128Length1 = 209,

        Code128Length2 = 210,

        ISBTRedundancy = 223,

        MicroPDF = 227,

        StripECIcharacterset = 230,

        Code32Prefix = 231,

        PDFProtocol = 233,

        ScanDataTransmissionFormat = 235,

        ParameterScanningAllowed = 236,

        DecodeEvent = 256,

        BootupEvent = 258,

        ParamEvent = 259,

        JapanPost = 290,

        AusPost = 291,

        DataMatrix = 292,

        QRCode = 293,

        MaxiCode = 294,

        DecodingAutoexposure = 297,

        DecodingIllumination = 298,

        JPEGImageOptions = 299,

        SnapshotAimingPattern = 300,

        ImageCropping = 301,

        ImageSize_NumberofPixels = 302,

        BitsPerPixel = 303,

        ImageFileFormatSelector = 304,

        JPEGQualityandSizeValue = 305,

        DecodeAimingPattern = 306,

        SignatureCaptureFileFormat = 313,

        SignatureCaptureBitsPerPixel = 314,

        /// <summary>
        /// The four pixel addresses take 315 to 318 in the order top, left, bottom, right, so code
        /// that builds a rectangle from four consecutive ids must follow that order.
        /// </summary>
        TopPixelAddress = 315,

        LeftPixelAddress = 316,

        BottomPixelAddress = 317,

        RightPixelAddress = 318,

        SnapshotModeTimeout = 323,

        VideoViewFinder = 324,

        DutchPost = 326,

        TargetVideoFrameSize = 328,

        VideoViewFinderImageSize = 329,

        GS1Databar14 = 338,

        GS1DatabarLimited = 339,

        GS1DatabarExpanded = 340,

        CCCEnable = 341,

        CCABEnable = 342,

        UPCComposite = 344,

        MicroPDFMargin = 357,

        ImageCaptureAutoexposure = 360,

        ImageCaptureIllumination = 361,

        SignatureCaptureWidth = 366,

        SignatureCaptureHeight = 367,

        TCIF = 371,

        IntercharacterGap = 381,

        HostType = 383,

        ImageBrightness_TargetWhite = 390,

        ADFBuffer = 392,

        ConvertRSStoUPC_EAN = 397,

        CompositeBeep = 398,

        ScanLineWidth = 402,

        Chinese2of5 = 408,

        SignatureCaptureJPEGQuality = 421,

        EmulateUCC128 = 427,

        LEDIlllumination = 429,

        DecodeMirrorImages = 537,

        OCRTemplate = 547,

        Authentication = 549,

        Encryption = 550,

        Delaybeforedatatransmissioninbatchmode = 555,

        ReconnectAttempts = 558,

        BeeponReconnect = 559,

        JPEGTargetFileSize = 561,

        GainExposurePriority = 562,

        ImageEnhancement = 564,

        FixedExposure = 567,

        FixedGain = 568,

        MicroQREnable = 573,

        AztecEnable = 574,

        BooklandFormat = 576,

        ISBTConcatenationAutodiscrimate = 577,

        CheckISBTTable = 578,

        UserDefinedSupp1 = 579,

        UserDefinedSupp2 = 580,

        Korean3of5 = 581,

        Inverse1D = 586,

        InverseQR = 587,

        InverseDataMatrix = 588,

        InverseAztec = 589,

        FourStatePostal = 592,

        IDCOperatingMode = 594,

        IDCAspectRatio = 595,

        IDCXCoordinate = 596,

        IDCYCoordinate = 597,

        IDCWidth = 598,

        IDCHeight = 599,

        IDCFileFormatSelector = 601,

        IDCBitsPerPixel = 602,

        IDCJPEGQuality = 603,

        ReconnecttoBluetoothhost = 604,

        PresentationModeFieldofView = 609,

        USPost4 = 611,

        FirstProgramDate = 614,

        ConfigurationFile = 616,

        ISSNEAN = 617,

        Matrix2of5 = 618,

        Matrix2of5Length1 = 619,

        Matrix2of5Length2 = 620,

        Matrix2of5CheckDigit = 622,

        TransmitMatrix2of5CheckDigit = 623,

        MirroredImage = 624,

        UserParameterPassthrough = 625,

        BeeperDuration = 628,

        SametagreportinginHIDmode = 640,

        DLParseBuffer = 646,

        ContinuousBarCodeRead = 649,

        IDCZoomLimit = 651,

        IDCMaximumResolution = 652,

        IDCCapturedImageBrighten = 654,

        IDCSymbology = 655,

        IDCMinimumTextLength = 656,

        IDCMaximumTextLength = 657,

        IDCCapturedImageSharpen = 658,

        ImageRotation = 665,

        VideoResolution = 667,

        AimBrightness = 668,

        IlluminationBrightness = 669,

        StaticCDC = 670,

        UPC_EAN_JANSupplementalAimFormat = 672,

        FrameRate = 674,

        OCRA = 680,

        OCRB = 681,

        MICRE13B = 682,

        USCurrencySerialNumber = 683,

        OCRAVariant = 684,

        OCRBVariant = 685,

        OCRSubset = 686,

        OCROrientation = 687,

        CheckDigitModulus = 688,

        MinimumCharacters = 689,

        MaximumCharacters = 690,

        OCRLines = 691,

        ValidateConcatenatedParameterBarcodes = 692,

        ImageFileMetaData = 693,

        CheckDigitValidation = 694,

        QuietZone = 695,

        CheckDigitMultiplier = 700,

        TransmitCodabarCheckDigit = 704,

        MobilePhone_DigitalDisplay = 716,

        AustrailianPostFormat = 718,

        PDFPrioritization = 719,

        PDFPrioritizationTimeout = 720,

        SuppressPowerUpBeeps = 721,

        UniqueBarCodeReporting = 723,

        IDCFindBoxOutline = 727,

        DatabarLimitedSecurityLevel = 728,

        CouponReport = 730,

        UIDTable = 741,

        DecodeLEDBehavior = 744,

        Code39SecurityLevel = 750,

        Code128SecurityLevel = 751,

        LockParameterScanning = 802,

        UnlockParameterScanning = 803,

        LowLightMotionDetection = 810,

        IDCBorderType = 829,

        IDCDelayTime = 830,

        FlexiScript = 834,

        USPostnetCheckDigit = 851,

        USPlanetCheckDigit = 852,

        CodabarCase = 855,

        OCRInverse = 856,

        DirectDecodeIndicator = 859,

        FlexiEnable = 880,

        /// <summary>
        /// FlexiWord0 to FlexiWord9 are contiguous, so FlexiWord0 + n reaches word n for n from 0
        /// to 9; n = 10 gives 891, which has no member.
        /// </summary>
        FlexiWord0 = 881,

        FlexiWord1 = 882,

        FlexiWord2 = 883,

        FlexiWord3 = 884,

        FlexiWord4 = 885,

        FlexiWord5 = 886,

        FlexiWord6 = 887,

        FlexiWord7 = 888,

        FlexiWord8 = 889,

        FlexiWord9 = 890,

        CoerceUPC_EAN = 915,

        CompositeInverse = 1113,

        HIDVirtualKeyboardforAppleiOS = 1114,

        I2o5SecurityLevel = 1121,

        HanXin = 1167,

        HanXinInverse = 1168,

        I2o5Stitching = 1204,

        Code128StitchingSecurityLevel = 1205,

        Code39StitchingSecurityLevel = 1206,

        I2o5StitchingSecurityLevel = 1207,

        Code128ReducedQuietZone = 1208,

        Code39ReducedQuietZone = 1209,

        I2of5ReducedQuietZone = 1210,

        Code93StitchingSecurityLevel = 1216,

        Code93MarginlessMode = 1223,

        Code93Stitching = 1224,

        UPC_EANRedundancy = 1225,

        AnalogGain = 1232,

        DigitalGain = 1233,

        IgnoreCode128FNC4 = 1254,

        OneDQuietZoneLevel = 1288,

        UPCReducedQuietZone = 1289,

        UPC_EANBlockLifeSpan = 1291,

        GS1Datamatrix = 1336,

        Mailmark = 1337,

        GS1QR = 1343,

        MSIReducedQuietZone = 1392,

        /// <summary>
        /// From 1500 to 1519 the values run without a gap, one per member, before the select-filter
        /// block breaks the sequence.
        /// </summary>
        BatchMode = 1500,

        FirstSeenTimestamp = 1501,

        LastSeenTimestamp = 1502,

        ProtocolControlField = 1503,

        ReceivedSignalStrengthIndicatorRSSI = 1504,

        Phasedifference = 1505,

        Channelindex = 1506,

        TagSeenCount = 1507,

        BTpairingandconnectionconfirmation = 1508,

        Linkprofile = 1509,

        AirInterfaceTagSelect = 1510,

        /// <summary>
        /// The select-filter members do not share a fixed stride. Filter 1's six settings sit at
        /// 1511 to 1516 and filter 2's enable, target and action continue at 1517 to 1519, but
        /// filter 2's membank jumps to 1536, after which filters 3 and 4 resume six per filter up
        /// to 1550. So Selectfilter1membank + 6 is 1520, not Selectfilter2membank (1536); refer to
        /// each member by name.
        /// </summary>
        Selectfilter1enable = 1511,

        Selectfilter1target = 1512,

        Selectfilter1action = 1513,

        Selectfilter1membank = 1514,

        Selectfilter1truncate = 1515,

        Selectfilter1length = 1516,

        Selectfilter2enable = 1517,

        Selectfilter2target = 1518,

        Selectfilter2action = 1519,

        Selectfilter2membank = 1536,

        Selectfilter2truncate = 1537,

        Selectfilter2length = 1538,

        Selectfilter3enable = 1539,

        Selectfilter3target = 1540,

        Selectfilter3action = 1541,

        Selectfilter3membank = 1542,

        Selectfilter3truncate = 1543,

        Selectfilter3length = 1544,

        Selectfilter4enable = 1545,

        Selectfilter4target = 1546,

        Selectfilter4action = 1547,

        Selectfilter4membank = 1548,

        Selectfilter4truncate = 1549,

        Selectfilter4length = 1550,

        QuerySelect = 1551,

        QuerySession = 1552,

        QueryTarget = 1553,

        UniqueTagReporting = 1580,

        CountryofOperation = 1583,

        Enablechannelhopping = 1584,

        StartRFIDOperationOnTrigger = 1593,

        OperationStartTriggeringMode = 1594,

        RepeatStartTrigger = 1595,

        StopRFIDOperationOnTrigger = 1596,

        OperationStopTriggeringMode = 1597,

        RFIDOperationStoponTagSeenCount = 1598,

        RFIDOperationStoponTimeout = 1599,

        RFIDOperationStoponInventoryCount = 1600,

        EchoinputcharactersinZETI = 1601,

        ZETICRC = 1602,

        ZETIOperationEndNotifications = 1606,

        ZETIOperationStartNotification = 1608,

        ZETIOperationStopNotification = 1609,

        RFIDTransmitPowerLevel = 1623,

        /// <summary>
        /// The start-position members are contiguous, at 1623 + n for filter n; filter 3, for
        /// example, is 1626.
        /// </summary>
        Selectfilter1startposition = 1624,

        Selectfilter2startposition = 1625,

        Selectfilter3startposition = 1626,

        Selectfilter4startposition = 1627,

        Discoverabletimeout = 1631,

        Lowpowermodetimeout = 1632,

        Offmodetimeout = 1633,

        StartDelayafterTrigger = 1635,

        RFIDOperationTagSeenStopCount = 1636,

        RFIDOperationInventoryStopCount = 1637,

        TariValue = 1643,

        TagPopulation = 1644,

        EnabledChannelsMask = 1647,

        Stoptriggertimeout = 1649,

        /// <summary>
        /// The mask members follow the same one-per-filter layout at 1649 + n, so filter 4's mask
        /// is 1653.
        /// </summary>
        Selectfilter1mask = 1650,

        Selectfilter2mask = 1651,

        Selectfilter3mask = 1652,

        Selectfilter4mask = 1653,

        ModeSelect = 1664,

        Bluetooth = 1673,

        DynamicPowerOptimization = 1676,

        Bluetoothbuttonfunctionality = 1678,

        Modebuttonfunctionality = 1679,

        DatabarSecurityLevel = 1706,

        Gridmatrix = 1718,

        GridmatrixInverse = 1719,

        GridmatrixMirrored = 1736,

        Febreban = 1750,

        codeList = 1755,

        Threshold = 1756,

        OCRRedundancy = 1770,

        CodabarSecurityLevel = 1776,

        CodabarMod16CheckDigit = 1784,

        LinkedQRMode = 1847,

        Dotcode = 1906,

        DotcodeInverse = 1907,

        DotcodeMirror = 1908,

        DotcodePrioritize = 1937,

        SceneDetectSensitivity = 1943,

        USBRemoteWakeup = 2048,

        /// <summary>
        /// The remaining members sit far above the rest, at 20004 to 20011 and 36000 to 36002. An
        /// array indexed directly by the numeric value would need more than 36000 slots, so a
        /// dictionary keyed by ParamID suits these sparse numbers better.
        /// </summary>
        ScannerFirmwareVersion = 20004,

        HardwareVersion = 20006,

        DeviceClass = 20007,

        ConcatenatedFirmwareVersion = 20009,

        RSMVersion = 20011,

        /// <summary>
        /// These last three members take the consecutive values 36000, 36001 and 36002, the highest
        /// in the enum.
        /// </summary>
        RFIDRawData = 36000,

        RFIDEPCURIData = 36001,

        DLParsedData = 36002
    }
}
