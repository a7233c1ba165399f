/*
 * Defines integer constants: five consecutive values from 1000001 to 1000005, and one separate
 * value, 1303.
 */
namespace RFIDReaderTool.ConfigSettings
{
    public class SpecificBarcode
    {
        public const int DEFAULT_BARCODE = 1000001;
        public const int ENABLE_PARAM_BARCODE = 1000002;
        public const int DISABLE_PARAM_BARCODE = 1000003;
        public const int FACTORY_DEFAULT_BARCODE = 1000004;
        public const int CUSTOM_FACTORY_DEFAULTS_BARCODE = 1000005;

        /// <summary>
        /// Lies outside the consecutive block above.
        /// </summary>
        public const int CS4070_BLUETOOTH_PROFILE = 1303;
    }
}
