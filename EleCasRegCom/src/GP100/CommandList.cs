namespace EleCasRegCom.GP100
{
    /// <summary>
    /// The byte values are the device's command codes and must not change. ProgramPluPrinter has
    /// the same value as ProgramPlu (12), and PluReadNextCodePrinter the same as PluReadNextCode
    /// (19). Because they are equal, converting the byte back to a name can give either name.
    /// </summary>
    public enum CommandList : byte
    {
        // NORMALNA STAMPAJUCA TRANSAKCIJA:
        // - ProgramPlu (COMMAND)
        // - SellPlu(DATA)
        ProgramPluPrinter = 12,
        PluReadNextCodePrinter = 19,
        TimeSetOrRead = 1,
        Fiscalisation = 2,
        FiscalisationRead = 3,
        ResetDevice = 5,
        ResetGprs = 6,
        ReadMemory = 8,
        FiscalMemoryStatus = 9,
        /// <summary>
        /// length(8++), barcode(8), quantity(x(4)), naziv(25 + \0 + \0)
        /// </summary>
        ReadPluByBarCode = 10,        
        /// <summary>
        /// COMMAND
        /// length (1+32), barcode(13 + \0), division (2), vats (2), naziv(25++) + " " + "\0" 
        /// </summary>
        ProgramPlu = 12,
        DeleteAllPlu = 14,
        /// <summary>
        /// barcode[13]
        /// </summary>
        DeletePluByBarCode = 18,
        /// <summary>
        /// length(8++), barcode(13), quantity(x(4)), naziv(25 + 2)
        /// </summary>
        PluReadNextCode = 19,
        /// <summary>
        /// length, format_id, text
        /// </summary>
        ProgramHeader = 20,
        ResetPluSale = 21,
        ProgramAdvertisementMessage = 22,
        FormatBase = 23,
        JournalDelete = 24,
        JournalRead = 25,
        PrintText = 26,
        GprsSettings = 27,
        ReadPluSale = 29,
        TehnicalReview = 30,
        GprsSettingsUser = 31,
        Vats = 32,
        JournalFindReceipt = 33,
        JournalFindReceiptRead = 34,
        Departments = 36,
        Cashiers = 37,
        /// <summary>
        /// length, type, data, "\0"
        /// </summary>
        PrintData = 39,
        /// <summary>
        /// length, nuber of beeps
        /// </summary>
        Beep = 40,        
        ReadDeviceSettings = 44,        
        /// <summary>
        /// length, type, data
        /// </summary>
        PrintSettings = 45,
        TestPrinter = 46,
        DeviceStatus = 47,
        /// <summary>
        /// length (5125+), flag[1] = receiptType[2], bucode[13](+1?), quantity[4], priceOverride[4], unitMax, unitType, naziv(25)"\0"
        /// </summary>
        SellPlu = 49,
        /// <summary>
        /// length (19), flag[1] = receiptType[2], bucode[13](+1?)
        /// </summary>
        Storno = 50,
        Payment = 51,
        /// <summary>
        /// length(9), cashType(in - 0/out - 1)
        /// </summary>
        CashInOut = 55,
        ReceiptStatus = 56,
        ReceiptItemStatus = 57,
        SubSum = 58,
        ReadMesureUnits = 61,
        ReadModemStatus = 62,
        /// <summary>
        /// Name[25++]
        /// </summary>
        ShowOnDisplay = 63,
        PaperFeed = 64,
        CutPaper = 66,
        /// <summary>
        /// dataString
        /// </summary>
        ExecuteFiscalReports = 88,
        SendPrintLogo = 90,
        ReadMemoryAscii = 92,
        SimulateKeyPress = 99,
        TestConnection = 101,
        PrintPlu = 106
    }

    /// <summary>
    /// Shares its name with EleCasRegCom.CommandType; code that imports both namespaces has to say
    /// which one it means.
    /// </summary>
    public enum CommandType
    {
        Regular = 0,
        LongCommand = 1
    }
}
