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
        ProgramPluPrinter = (byte)12,
        PluReadNextCodePrinter = (byte)19,
        TimeSetOrRead = (byte) 1,
        Fiscalisation = (byte) 2,
        FiscalisationRead = (byte) 3,
        ResetDevice = (byte) 5,
        ResetGprs = (byte) 6,
        ReadMemory = (byte) 8,
        FiscalMemoryStatus = (byte)9,
        /// <summary>
        /// length(8++), barcode(8), quantity(x(4)), naziv(25 + \0 + \0)
        /// </summary>
        ReadPluByBarCode = (byte) 10,        
        /// <summary>
        /// COMMAND
        /// length (1+32), barcode(13 + \0), division (2), vats (2), naziv(25++) + " " + "\0" 
        /// </summary>
        ProgramPlu = (byte) 12,
        DeleteAllPlu = (byte) 14,
        /// <summary>
        /// barcode[13]
        /// </summary>
        DeletePluByBarCode = (byte) 18,
        /// <summary>
        /// length(8++), barcode(13), quantity(x(4)), naziv(25 + 2)
        /// </summary>
        PluReadNextCode = (byte) 19,
        /// <summary>
        /// length, format_id, text
        /// </summary>
        ProgramHeader = (byte) 20,
        ResetPluSale = (byte) 21,
        ProgramAdvertisementMessage = (byte) 22,
        FormatBase = (byte) 23,
        JournalDelete = (byte) 24,
        JournalRead = (byte) 25,
        PrintText = (byte) 26,
        GprsSettings = (byte) 27,
        ReadPluSale = (byte) 29,
        TehnicalReview = (byte) 30,
        GprsSettingsUser = (byte) 31,
        Vats = (byte) 32,
        JournalFindReceipt = (byte) 33,
        JournalFindReceiptRead = (byte) 34,
        Departments = (byte) 36,
        Cashiers = (byte) 37,
        /// <summary>
        /// length, type, data, "\0"
        /// </summary>
        PrintData = (byte) 39,
        /// <summary>
        /// length, nuber of beeps
        /// </summary>
        Beep = (byte) 40,        
        ReadDeviceSettings = (byte) 44,        
        /// <summary>
        /// length, type, data
        /// </summary>
        PrintSettings = (byte) 45,
        TestPrinter = (byte) 46,
        DeviceStatus = (byte) 47,
        /// <summary>
        /// length (5125+), flag[1] = receiptType[2], bucode[13](+1?), quantity[4], priceOverride[4], unitMax, unitType, naziv(25)"\0"
        /// </summary>
        SellPlu = (byte) 49,
        /// <summary>
        /// length (19), flag[1] = receiptType[2], bucode[13](+1?)
        /// </summary>
        Storno = (byte) 50,
        Payment = (byte) 51,
        /// <summary>
        /// length(9), cashType(in - 0/out - 1)
        /// </summary>
        CashInOut = (byte) 55,
        ReceiptStatus = (byte) 56,
        ReceiptItemStatus = (byte) 57,
        SubSum = (byte ) 58,
        ReadMesureUnits = (byte ) 61,
        ReadModemStatus = (byte) 62,
        /// <summary>
        /// Name[25++]
        /// </summary>
        ShowOnDisplay = (byte) 63,
        PaperFeed = (byte) 64,
        CutPaper = (byte) 66,
        /// <summary>
        /// dataString
        /// </summary>
        ExecuteFiscalReports = (byte) 88,
        SendPrintLogo = (byte) 90,
        ReadMemoryAscii = (byte) 92,
        SimulateKeyPress = (byte) 99,
        TestConnection = (byte) 101,
        PrintPlu = (byte) 106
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
