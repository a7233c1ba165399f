// Stand-in for the outside library Symbol.RFID.SDK (handheld RFID reader SDK): the enumerations its callers use.
// Where callers spell one meaning two ways, the second spelling is an alias of the first.
namespace Symbol.RFID.SDK.Domain.Reader
{
    public enum ReaderCommunicationMode
    {
        USB, BLUETOOTH, ETHERNET, WIFI, SERIAL, Serial_USB, USB_HID, USBHIDKB, BT, BD, BTLE, BT_LE, BT_SPP, BT_BARCODE,
        MFI, RDC, RFD40, SSI, TCP, UCP,
        Usb = USB, Bluetooth = BLUETOOTH, Ethernet = ETHERNET, Wifi = WIFI
    }

    public enum ReaderStatus { Running, CONNECTED }

    public enum BATCH_MODE
    {
        AUTO, DISABLE, ENABLE, RESIDENT_ONLY,
        BATCH_MODE_AUTO = AUTO, BATCH_MODE_DISABLE = DISABLE, BATCH_MODE_ENABLE = ENABLE
    }

    public enum BEEPER_VOLUME { HIGH_BEEP, MEDIUM_BEEP, LOW_BEEP, QUIET_BEEP }

    public enum DYNAMIC_POWER { DISABLE, ENABLE }

    public enum TRIGGER_MODE { RFID_MODE, BARCODE_MODE }

    public enum TRIGGER_MAPPING { RFID, BARCODE, NONE }

    public enum MEMORY_BANK { ACCESS, EPC, TID, USER }

    public enum LOCK_MEMORY_BANK { KILL_LOCK, ACCESS_LOCK, EPC, TID, USER }

    public enum ACCESS_PERMISSIONS { UNLOCK, LOCK, PERMANENTLY_UNLOCK, PERMANENTLY_LOCK }

    public enum SL_FLAG { SL_ALL, SL_FLAG_DEASSERTED, SL_FLAG_ASSERTED, ALL = SL_ALL }

    public enum START_TRIGGER_TYPE { IMMEDIATE, HANDHELD, PERIODIC }

    public enum STOP_TRIGGER_TYPE { IMMEDIATE, HANDHELD_WITH_TIMEOUT, DURATION, N_ATTEMPTS_WITH_TIMEOUT, TAG_OBSERVATION_WITH_TIMEOUT }

    public enum FILTER_ACTION
    {
        INV_A_NOT_INV_B, INV_A, NOT_INV_B, INV_A2BB2A_NOT_INV_A, INV_B_NOT_INV_A, INV_B, NOT_INV_A, NOT_INV_A2BB2A
    }

    public enum FILTER_MASK_BANK { EPC, TID, USER }

    /// <summary>The four sessions, then the SL flag.</summary>
    public enum FILTER_TARGET { SESSION_S0, SESSION_S1, SESSION_S2, SESSION_S3, SL_FLAG }

    /// <summary>Inventory states by their short names; the type is the one rfid.api uses.</summary>
    public static class STATE
    {
        public const rfid.api.INVENTORY_STATE AB_FLIP = rfid.api.INVENTORY_STATE.INVENTORY_STATE_AB_FLIP;
    }
}
