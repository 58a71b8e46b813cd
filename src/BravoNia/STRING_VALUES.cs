namespace BravoNia
{
    // Constants of the main window's live-data and upgrade code: resource keys, colours, acknowledgements, formats,
    // version texts, message texts, and the product names and code.
    public static class STRING_VALUES
    {
        public const int UPGRADE_BLOCK_SIZE = 64;

        public const int RESTART_DELAY_MS = 3000;

        // Resource keys.
        public const string UNLOCKED = "LockSwitchOn";

        public const string LOCKED = "LockSwitchOff";

        public const string BUTTON_OPEN = "GreenButton";

        public const string BUTTON_CLOSE = "RedButton";

        public const string DISCHARGED = "BatteryReleasing";

        public const string DISCHARGING = "BatteryCharging";

        public const string FIRMWARE_UPGRADING = "TheFirmwareIsBeingUpgraded";

        public const string FIRMWARE_UP_DATA_RECOVER = "RestartTheDevice";

        public const string UPDATA_USERMCU = "SystemUpdate";

        public const string WAITING_FOR_RESPONSE = "WaitingForResponse";

        // Lamp colours.
        public const string COLOR_BLACK = "Black";

        public const string COLOR_BLUE = "Blue";

        public const string COLOR_GRAY = "Gray";

        public const string COLOR_GREEN = "Green";

        public const string COLOR_RED = "Red";

        public const string COLOR_YELLOW = "Yellow";

        // Upgrade acknowledgements as hex text: USB firmware start and next block, Wi-Fi file start and next block.
        public const string DATA_WRITE_START = "AA4D000100000155";

        public const string DATA_WRITE_CONTINE = "AA4D0007000005A1";

        public const string USERMCU_UPDATE_START = "040101000004";

        public const string USERMCU_UPDATE_CONTINE = "040101950045";

        // Progress bars of the firmware and the logo windows.
        public const string USB_UPDATA_FILE = "ProgressBarOne";

        public const string WIFI_UPDATA_FILE = "ProgressBarTwo";

        // Message texts.
        public const string WRONG = "错误";

        public const string HANDLE_DELAY = "设置值未生效";

        public const string PRODUCT_NOT_FOUND = "未找到产品型号";

        public const string FILE_ERROR_TITLE = "Error";

        public const string BIN_PATH_ERROR = "The device is not connected!";

        // Firmware version text.
        public const string curSupportVersion = "+";

        public const string notSupportVersion = "超过范围";

        public const string VERSION_FORMAT = "0.00";

        public const string DOT = ".";

        public const string COMMA = ",";

        public const string ELLIPSIS = "...";

        public const string TIME_FORMAT = "mm:ss.f";

        public const string NA = "NA";

        // Products: the tenth model of the list, and the model code of the supply with the 6 A / 12 A current ranges
        // (RD6012P, the list's model whose limits, 12.1 A and 61 V, are the high range's; the code is the name's digits).
        public const string productModel_TEN = "RD3006P";

        public const string DUAL_RANGE_PRODUCT_CODE = "6012";

        public const string MIDDLE_RANGE = "6A";

        public const string HIGH_RANGE = "12A";
    }
}
