/*
 * Declares the named values and event handler types the library shares, so that modes, file and
 * command kinds, setting names, operation results, character sets and device models are passed as
 * enum members instead of raw numbers. Some enums fix their integer values explicitly and others
 * rely on declaration order, which matters wherever these values are converted to integers. The
 * nested Enums class holds the two ASCII control codes as a byte enum.
 */
namespace EleCasRegCom
{
    public enum ApplicationRegime
    {
        UserApplication = 0,
        ServiceApplication = 1,
        PreFiscalApplication = 2
    }
    /// <summary>
    /// Values are explicit, so adding or moving a member does not change any existing member's
    /// integer.
    /// </summary>
    public enum FileType
    {
        Items = 0,
        Operators = 1,
        Discounts = 2,
        Cliches = 3,
        Configuration = 4,
        ReceiptFormat = 5,
        ItemsReport = 6,
        GroupsReport = 7,
        StandsReport = 8,
        OperatorRegisters = 9,
        ECRRegisters = 10
    }
    /// <summary>
    /// Values are implicit and counted from 0 in declaration order, so inserting or reordering
    /// members renumbers those after the change. Inside the EleCasRegCom.GP100 namespace the name
    /// CommandType resolves to that namespace's own two-member enum, not this one.
    /// </summary>
    public enum CommandType
    {
        Items_Read, 
        Items_Read_Selected, 
        Items_Write,
        Items_Write_Selected, 
        Items_Delete,
        Items_Delete_Selected, 
        Operators_Read,
        Operators_Write, 
        Cliche_Read,
        Cliche_Write, 
        Configuration_Read,
        Configuration_Write, 
        RecieptFormat_Read, 
        RecieptFormat_Write,
        ItemsReport, 
        DetailItemsReport,
        GroupsReport,
        StandReport,
        OperatorRegister, 
        ECRRegister, 
        Department_Read,
        Department_Write, 
        CashInOut, 
        ReadCashInOut,
        CashPrint, 
        JournalDelete, 
        JournalInfoRead,
        JournalRead,
        PrintSettingsCommand,
        ReadDeviceStatus,
        ReadDeviceSettings,
        WriteDeviceSettings,
        FiscalMemoryStatus,
        ReadModemStatus,
        TimeRead,
        GPRSSettingsRead,
        GPRSSettingsUserRead,
        GPRSSettingsWrite,
        GPRSSettingsUserWrite,
        GPRSResetPUComand,
        GPRSResetUserCmmand,
        GPRSReset,        
        ResetP,
        ResetC,
        ReadAdvertisement,
        WriteAdvertisement,
        WriteHeader,
        ReadHeader
    }

    public enum RegistryKeyName
    {
        PortName = 0,
        BaudRate = 1,
        DataBits = 2,
        StopBits = 3,
        Parity = 4,
        Handshake = 5,
        RLTimeout = 6,
        SPRTimeout = 7,
        StatusVisible = 8,
        NumECR = 9,
        SleepPeriod = 10,
        ReadLoopWaitPeriod = 11,
        ECRModel = 12,
        Lang = 13,
        Log = 14,
        VAT = 15
    }

    /// <summary>
    /// Success is the first member and so 0, which means a Status left at its default value reads
    /// as Success.
    /// </summary>
    public enum Status
    {
        Success,
        Timeout,
        BadCRC,
        ColudNotOpenSerialPort,
        ColudNotCloseSerialPort,
        PortClosed, // The serial port is not open.
        ACK,
        NAK,
        NoData,
        ECRBusy
    }

    public enum CodeType
    {
        SerbianLatin,
        SerbianCyrillic
    }

    /// <summary>
    /// TestECR is 0, so an unassigned ECRModel value is TestECR rather than Unknown.
    /// </summary>
    public enum ECRModel
    {
        TestECR,
        Unknown,
        DP500,
        MP55LD,
        DP50D,
        GP100,
        MP55,
        DP50,
        MEF7EJ_24
    }

    /// <summary>
    /// All four handler types follow the sender-and-args event pattern; the last two both take
    /// RRListEventArgs, so one method can serve either.
    /// </summary>
    public delegate void ResponseCommandExecutedHandler(object sender, CommExeEventArgs e);
    public delegate void ResponseRecievedHandler(object sender, RREventArgs e);
    public delegate void ResponseListRecievedHandler(object sender, RRListEventArgs e);
    public delegate void ResponseCustomListRecievedHandler(object sender, RRListEventArgs e);

    public enum GPMode
    {
        ECRMode, 
        PrinterMode
    }

    public static class Enums
    {
        /// <summary>
        /// ASCII control codes used in the line protocol's acknowledgement.
        /// </summary>
        public enum ASCII_CHARACTERS : byte
        {
            /// <summary>
            /// The byte base type lets each member be cast to a single byte with no range concern.
            /// </summary>
            ACK = 0x06,
            DC3 = 0x13
        }
    }
}
