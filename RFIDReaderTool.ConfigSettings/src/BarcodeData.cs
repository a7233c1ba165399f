/*
 * Holds one barcode's payload either as a string or as a byte array, with the format set to Text
 * or Binary by whichever constructor is used, plus an optional bitmap.
 */
namespace RFIDReaderTool.ConfigSettings
{
    public class BarcodeData
    {
        private string strData;
        private byte[] dataBuff;        
        private GlobalEnums.NGBarcodeDataFormat barcodeFormat;
        private System.Drawing.Bitmap barcodeBitmap;

        public BarcodeData(string bcDataStr)
        {
            strData = bcDataStr;
            barcodeFormat = GlobalEnums.NGBarcodeDataFormat.Text;
        }
        /// <summary>
        /// Leaves strData null. The setters can later fill either field or change the format, so
        /// BarcodeFormat need not match which field holds data.
        /// </summary>
        public BarcodeData(byte[] bcData)
        {
            dataBuff = bcData;
            barcodeFormat = GlobalEnums.NGBarcodeDataFormat.Binary;
        }
        public string StrData { get => strData; set => strData = value; }
        public byte[] DataBuff { get => dataBuff; set => dataBuff = value; }
        public GlobalEnums.NGBarcodeDataFormat BarcodeFormat { get => barcodeFormat; set => barcodeFormat = value; }
        public System.Drawing.Bitmap BarcodeBitmap { get => barcodeBitmap; set => barcodeBitmap = value; }
    }
}
