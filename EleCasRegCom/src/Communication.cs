/*
 * Drives a cash register over a serial port in two wire protocols: GP100 binary frames (a leading
 * 2, a length byte, a command byte, the payload and two CRC bytes) and the ZENNOVIK line protocol
 * (LF, command characters, fields split by ';', CR and a CRC). SendReadNewSP starts the GP100
 * routines and SendReadSP the ZENNOVIK ones. Each entry point stores the request in the shared
 * toSend and type fields, then runs one Read routine on a worker thread, or on the caller's thread
 * in the synchronous overload. The routines write, read, parse and report through four events,
 * which fire on the thread running the routine. ZENNOVIK replies go through ReadPortt, which
 * retries by resending Module.Instance.LastCommand, and DoRead, which cuts one frame out of the
 * buffered bytes into recieved.
 */
using EleCasRegCom.GP100;
using System.Collections.Generic;
using System;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using EleCasRegCom.Properties;

namespace EleCasRegCom
{
    /// <summary>
    /// Implements communication with serial port.
    /// </summary>
    public class Communication
    {
        #region data members

        /// <summary>
        /// Holds the last ZENNOVIK frame cut out by DoRead, from its LF through its CR and the two
        /// bytes after it. Only DoRead assigns it, so after a failed read it still holds the
        /// previous frame. ReadSP, SendBasicSP and every ZENNOVIK loop read it only once ReadPortt
        /// has left lastStatus at Success. The nested item read in DetailItemsReport overwrites it
        /// in the middle of a row.
        /// </summary>
        private byte[] recieved; // recieved data from device
        /// <summary>
        /// Carries the request frame between an entry point and the routine it starts. The entry
        /// points store the caller's bytes here. Most list and selected-item routines then
        /// overwrite it with each frame they build, so after a run it holds the last frame they
        /// built, not the caller's bytes. Entry points replace it only while no worker thread is
        /// alive.
        /// </summary>
        private byte[] toSend;   // command to be sended
        /// <summary>
        /// Picks both the routine an entry point starts and the branch that routine takes.
        /// ReadPortt and ReadPortNewECR also read it to double their retry waits for Items_Write,
        /// Items_Write_Selected and Operators_Write. It is set together with toSend and, like it,
        /// is not changed by an entry point while a worker runs.
        /// </summary>
        private CommandType type;
        private Thread tWorker; // worker thread used for reading and writing from port . If not used
        // UI hangup during writing response(up to 5 secs) 
        private CRCalculator crc;
        /// <summary>
        /// Holds the outcome of the last ZENNOVIK read as ReadPortt leaves it: Success, PortClosed
        /// when a resend could not be written, or NoData when every retry failed. The GP100
        /// routines set it to Success at their start and pass it in their events. The ZENNOVIK list
        /// events carry whatever the last read left here. A loop stopped by a CRC or format failure
        /// therefore still reports Success, and a stop on a read failure reports that failure.
        /// </summary>
        private Status lastStatus;
        /// <summary>
        /// Static, so every Communication instance shares it. The constructor, the start of several
        /// routines and DestroyWorker set it true. The threaded entry points set it false just
        /// before starting a worker.
        /// </summary>
        private static bool portStatus = false;


        #endregion

        #region Events

        /// <summary>
        /// Raised once per reply for single commands, and once per accepted entry in the GP100
        /// selected-item loops. Like the other three events, it is raised on the thread that runs
        /// the routine, which is the worker for the threaded entry points. A WinForms handler that
        /// touches controls therefore has to marshal its work to the UI thread.
        /// </summary>
        public event ResponseRecievedHandler ResponseRecived;

        /// <summary>
        /// Raises ResponseRecived only when a handler is attached. With none attached, the parsed
        /// reply is dropped without notice.
        /// </summary>
        protected virtual void OnResponseRecived(RREventArgs e)
        {
            if (ResponseRecived != null)
                ResponseRecived(this, e);
        }

        /// <summary>
        /// Carries a whole list at the end of a list command: GP100 Operators_Read,
        /// Department_Read, ReadHeader and ReadAdvertisement, and every ZENNOVIK ReadListSP
        /// command. The GP100 lists hold parsed strings; the ZENNOVIK lists hold the raw reply
        /// frames as byte arrays, built through a separate RRListEventArgs constructor.
        /// </summary>
        public event ResponseListRecievedHandler ResponseListRecived;
        protected virtual void OnResponseListRecived(RRListEventArgs e)
        {
            if (ResponseListRecived != null)
                ResponseListRecived(this, e);
        }

        /// <summary>
        /// Progress event of the ZENNOVIK loops. It is raised after each accepted reply with a
        /// running count or a row number, always before the final list event of the same command.
        /// </summary>
        public event ResponseCommandExecutedHandler ResponseCommandExecuted;
        protected virtual void OnCommandExecuted(CommExeEventArgs e)
        {
            if (ResponseCommandExecuted != null)
                ResponseCommandExecuted(this, e);
        }

        /// <summary>
        /// Raised with the result lists of the selected-item commands, at the end of every
        /// ReadCustomListSP command, and once per page during GP100 Items_Read and JournalRead. A
        /// handler can therefore get it several times for one Items_Read or JournalRead and has to
        /// append the pages rather than replace them.
        /// </summary>
        public event ResponseCustomListRecievedHandler ResponseCustomListRecieved;
        protected virtual void OnResponseCustomListRecieved(RRListEventArgs e)
        {
            if (ResponseCustomListRecieved != null)
                ResponseCustomListRecieved(this, e);
        }
        #endregion

        /// <summary> constructor and initialization of members</summary>
        public Communication()
        {
            // Every new instance marks the shared static flag free, whatever another instance's
            // worker is doing.
            portStatus = true;
            // This CRC-16 calculator is used only by the ZENNOVIK line protocol (BuildCRC/CheckCRC).
            // GP100 frames use the static CRCalculator helpers instead.
            crc = new CRCalculator(CRCalculator.CRCType.CRC_16);
        }

        /// <summary>
        /// Synchronous variant: the read routine runs on the caller's thread and no worker is
        /// created. allowThreadAccess is never read. Types go where the threaded overload sends
        /// them: Cliche_Write to the list routine with no body, Operators_Write to ReadSingleNewSP.
        /// While a worker runs, the call returns ECRBusy.
        /// </summary>
        public Status SendReadNewSP(byte[] bytes, CommandType comType, bool allowThreadAccess)
        {
            // The whole dispatch runs inside this try, so an exception the routine lets out is
            // also handled by the catch below.
            try
            {
                // The busy test looks only at a worker thread, so two synchronous calls made from
                // different threads are not kept apart here.
                if (tWorker == null || !tWorker.IsAlive)
                {

                    // These shared fields are what the routine reads; it takes no parameters.
                    toSend = bytes;
                    type = comType;
                    // The same twelve types that the threaded overload sends to the list routine.
                    // Any type not listed here or under Cliche_Write goes to ReadSingleNewSP,
                    // which sends toSend unchanged unless the type is one it builds itself.
                    if (type == CommandType.Items_Read || type == CommandType.Items_Read_Selected || type == CommandType.Items_Write_Selected || type == CommandType.Items_Delete_Selected ||
                        type == CommandType.Operators_Read || type == CommandType.Department_Read || type == CommandType.Cliche_Read || type == CommandType.ItemsReport ||
                         type == CommandType.DetailItemsReport || type == CommandType.GroupsReport || type == CommandType.StandReport || type == CommandType.OperatorRegister)
                        ReadListNewSP();
                    else if (type == CommandType.Cliche_Write)
                        ReadCustomListNewSP();
                    else
                        ReadSingleNewSP();

                    // The routine has already returned by this point. Its results reached the
                    // caller only through the events raised during the call.
                    return Status.Success;
                }
                // A running worker owns the port and the shared toSend and type, so the request
                // is refused, as in the threaded overload.
                else
                    return Status.ECRBusy;
            }
            catch (Exception)
            {
                // Any exception that reaches this catch is logged and answered with ECRBusy, so
                // the return value alone does not tell a failure from a refusal.
                EventLogger.WriteInfoToFile("**** Greska prilikom kreiranja threda za slanje/citanje bts....", true);
                return Status.ECRBusy;
            }
        }
        /// <summary>Creates and starts worker thread for sending and recieving for
        /// single requests.
        /// </summary>
        /// <param name="bytes">bytes to be sended</param>
        /// <param name="comType">command type</param>
        public Status SendReadNewSP(byte[] bytes, CommandType comType)
        {
            // The threaded variant returns at once; all results arrive later through the events,
            // raised on the worker thread.
            try
            {
                // A worker that has finished, or none at all, may be replaced. A live one owns the
                // port and the shared fields, so the request is refused below.
                if (tWorker == null || !tWorker.IsAlive)
                {

                    // Stored before the thread is created, because the routine takes no parameters
                    // and reads both fields when it starts.
                    toSend = bytes;
                    type = comType;
                    if (type == CommandType.Items_Read || type == CommandType.Items_Read_Selected || type == CommandType.Items_Write_Selected || type == CommandType.Items_Delete_Selected ||
                        type == CommandType.Operators_Read || type == CommandType.Department_Read ||  type == CommandType.Cliche_Read || type == CommandType.ItemsReport ||
                         type == CommandType.DetailItemsReport || type == CommandType.GroupsReport || type == CommandType.StandReport || type == CommandType.OperatorRegister)
                        tWorker = new Thread(new ThreadStart(ReadListNewSP));
                    else if (type == CommandType.Cliche_Write)
                        tWorker = new Thread(new ThreadStart(ReadCustomListNewSP));
                    else
                        tWorker = new Thread(new ThreadStart(ReadSingleNewSP));
                    // Cleared just before Start; the list routine's first line sets it true again
                    // on the worker.
                    portStatus = false;
                    tWorker.Start();
                    // Success only means the worker has started.
                    return Status.Success;
                }
                else
                    return Status.ECRBusy;
            }
            catch (Exception)
            {
                // Thread creation and start are the only steps here that can throw. The log line
                // is the only trace that tells this failure from a busy refusal.
                EventLogger.WriteInfoToFile("**** Greska prilikom kreiranja threda za slanje/citanje bts....", true);
                return Status.ECRBusy;
            }
        }

        /// <summary>
        /// Handles the GP100 list commands. Each request and reply goes through CommandFrame, and
        /// every reply is acknowledged with SendGP100ConfirmationMessage before its CRC is checked.
        /// Any exception ends the whole operation without its event; it is logged and told as an
        /// unknown reply.
        /// </summary>
        private void ReadListNewSP()
        {
            // Marks the port free at the start of the routine, not at its end.
            portStatus = true;
            // Only the line protocol's reads set lastStatus; a GP100 reply reaches its event only
            // after its check, so an earlier line-protocol failure must not be reported with it.
            lastStatus = Status.Success;
            // Drops bytes left over from an earlier exchange in both directions, so the first
            // reply read belongs to this command.
            Module.Instance.SerialPort.DiscardInBuffer();
            Module.Instance.SerialPort.DiscardOutBuffer();

            // Collects the rows for Operators_Read and Department_Read and is reused for
            // Items_Delete_Selected; the other cases build their own lists.
            List<string> response = new List<string>();
            byte[] command = null;

            try
            {
                // Items_Read sends the caller's toSend for its first page only.
                // Items_Read_Selected, Items_Write_Selected and Items_Delete_Selected build every
                // frame themselves from Module.Instance.CustomList. Operators_Read and
                // Department_Read send ready-made frames from CommandBytes, so the caller's bytes
                // are not used there.
                switch (type)
                {
                    // Pages through the article table. The caller's frame asks for the first page,
                    // and each reply starts with the position it ended at; the next request asks
                    // for that position plus one. The loop stops when a reply has four data bytes
                    // or fewer, which goes out through ResponseRecived. It also stops, with no
                    // event, when a write or a CRC check fails.
                    case CommandType.Items_Read:
                        bool readNextItem = true;
                        // Keys read at or above this value are shown as "-1" in the 48-byte
                        // layout. Items_Write_Selected sends this same value for an empty key, and
                        // the test below is strict, so such an article reads back with key "-1".
                        long maxValue = 281474976709632;
                        // Each pass sends toSend, parses one page and, if records came, rebuilds
                        // toSend for the next page.
                        while (readNextItem)
                        {
                            // In PrinterMode the records may use the 48-byte layout with its
                            // trailing two-byte field. The other mode reads every record with the
                            // short layout.
                            if (Module.Instance.GPMode == GPMode.PrinterMode)
                            {
                                if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                                {
                                    CommandFrame frame = new CommandFrame();
                                    frame.ReceiveCommand();
                                    byte[] responseArray = frame.GetReceivedBytes();
                                    string responseString = frame.GetReceivedString();
                                    CommandFrame.SendGP100ConfirmationMessage();
                                    frame = null;

                                    // The reply has already been acknowledged above, so a frame
                                    // that fails this check is not asked for again; paging simply
                                    // ends.
                                    if (CRCalculator.CheckGp100CRC(responseArray))
                                    {
                                        // The payload from GetDataFromReceivedArray is read as a
                                        // four-byte position followed by records, each led by its
                                        // own length byte.
                                        byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                        bool iterateThroughData = true;
                                        int position = 0;
                                        // Four bytes or fewer means the reply has no records,
                                        // which ends the table.
                                        if (data.Length > 4)
                                        {
                                            position = BitConverter.ToInt32(data, 0);

                                            // The first record's length byte is at index 4, so the
                                            // first record's data starts at index 5.
                                            int itemLength = data[4];
                                            int currentArrayPosition = 5;
                                            List<string> tmpResponse = new List<string>();

                                            // One pass per record. The cursor always stands on the
                                            // first byte after a record's length byte.
                                            while (iterateThroughData)
                                            {
                                                string bulletKey = "";
                                                string description = "";
                                                int taxA = 0;
                                                int taxV = 0;
                                                int targetDepartment = 0;
                                                int departmentGroup = 0;
                                                short turnOverTax = -1;

                                                // 48-byte record: key 8 bytes, description
                                                // itemLength−16 = 32, department 4, group 1, tax
                                                // byte 1, two-byte field 2, so 8+32+4+1+1+2 = 48.
                                                // The other layout has no two-byte field, so its
                                                // description is itemLength−14, for example 28 bytes
                                                // in a 42-byte record.
                                                if (itemLength == 48)
                                                {
                                                    byte[] keyBytes = new byte[8];
                                                    Array.Copy(data, currentArrayPosition, keyBytes, 0, 8);
                                                    long tmpLongKey = BitConverter.ToInt64(keyBytes, 0);
                                                    // The same limit and the same "-1" as in
                                                    // Items_Read_Selected's long layout.
                                                    if (tmpLongKey < maxValue)
                                                        bulletKey = tmpLongKey.ToString();
                                                    else
                                                        bulletKey = "-1";
                                                    currentArrayPosition += 8;
                                                    // The description length follows from itemLength, so
                                                    // any record length of at least 16 parses here. A
                                                    // wrong length byte shifts every later field.
                                                    byte[] descriptionBytes = new byte[itemLength - 16];
                                                    Array.Copy(data, currentArrayPosition, descriptionBytes, 0, itemLength - 16);
                                                    // Trailing bytes of 255 are counted from the end and
                                                    // cut before the text is decoded. A description made
                                                    // only of 255s therefore decodes to an empty string.
                                                    int emptyCharsCount = 0;
                                                    for (int j = descriptionBytes.Length - 1; j >= 0; j--)
                                                    {
                                                        if (descriptionBytes[j] == 255)
                                                            emptyCharsCount++;
                                                        else
                                                            break;
                                                    }
                                                    byte[] descriptionTrimmedBytes = new byte[descriptionBytes.Length - emptyCharsCount];
                                                    Array.Copy(descriptionBytes, 0, descriptionTrimmedBytes, 0, descriptionBytes.Length - emptyCharsCount);
                                                    // Trimmed after decoding, so spaces the write path
                                                    // used as padding do not reach the row.
                                                    description = HARCodeTable.EncodeGp100Bytes(descriptionTrimmedBytes).Trim();
                                                    currentArrayPosition += itemLength - 16;
                                                    byte[] priceBytes = new byte[4];
                                                    Array.Copy(data, currentArrayPosition, priceBytes, 0, 4);
                                                    // These four bytes fill the third field of the row.
                                                    targetDepartment = BitConverter.ToInt32(priceBytes, 0);
                                                    currentArrayPosition += 4;
                                                    departmentGroup = data[currentArrayPosition];
                                                    currentArrayPosition++;
                                                    // The tax byte is split in two. The first four
                                                    // characters of its bit string give taxA and the
                                                    // last four give taxV; each half is parsed as base
                                                    // 2, so "0011" gives 3.
                                                    string mask = Module.Instance.GetBitString(data[currentArrayPosition]);
                                                    taxA = Convert.ToInt32(mask.Substring(0, 4), 2);
                                                    taxV = Convert.ToInt32(mask.Substring(4, 4), 2);
                                                    currentArrayPosition++;
                                                    byte[] priceTypeBytes = new byte[2];
                                                    Array.Copy(data, currentArrayPosition, priceTypeBytes, 0, 2);
                                                    // Only the long layout fills this field. Shorter
                                                    // records keep the starting -1, so their rows end in
                                                    // "-1".
                                                    turnOverTax = BitConverter.ToInt16(priceTypeBytes, 0);
                                                    currentArrayPosition += 2;
                                                }
                                                else
                                                {
                                                    byte[] keyBytes = new byte[8];
                                                    Array.Copy(data, currentArrayPosition, keyBytes, 0, 8);
                                                    bulletKey = BitConverter.ToInt64(keyBytes, 0).ToString();
                                                    currentArrayPosition += 8;
                                                    byte[] descriptionBytes = new byte[itemLength - 14];
                                                    Array.Copy(data, currentArrayPosition, descriptionBytes, 0, itemLength - 14);
                                                    description = HARCodeTable.EncodeGp100Bytes(descriptionBytes).Trim();
                                                    currentArrayPosition += itemLength - 14;
                                                    byte[] priceBytes = new byte[4];
                                                    Array.Copy(data, currentArrayPosition, priceBytes, 0, 4);
                                                    targetDepartment = BitConverter.ToInt32(priceBytes, 0);
                                                    currentArrayPosition += 4;
                                                    departmentGroup = data[currentArrayPosition];
                                                    currentArrayPosition++;
                                                    string mask = Module.Instance.GetBitString(data[currentArrayPosition]);
                                                    taxA = Convert.ToInt32(mask.Substring(0, 4), 2);
                                                    taxV = Convert.ToInt32(mask.Substring(4, 4), 2);
                                                    currentArrayPosition++;
                                                }
                                                // Row format:
                                                // key;description;department;taxA;taxV;group;turnOverTax.
                                                // These are the seven fields, in the same order,
                                                // that Items_Write_Selected expects in PrinterMode,
                                                // so a row read here can be written back unchanged.
                                                tmpResponse.Add(bulletKey + ";" + description + ";" + targetDepartment + ";" + taxA + ";" + taxV + ";" + departmentGroup + ";" + turnOverTax);
                                                // While bytes remain, the next byte is the next
                                                // record's length and the cursor moves past it. A
                                                // payload that ends inside a record makes Array.Copy
                                                // throw, which ends the whole command in the catch
                                                // below.
                                                if (currentArrayPosition < data.Length)
                                                {
                                                    itemLength = data[currentArrayPosition];
                                                    currentArrayPosition++;
                                                }
                                                else
                                                    iterateThroughData = false;
                                            }

                                            // Each page is delivered as soon as it is parsed, with
                                            // type Items_Read.
                                            OnResponseCustomListRecieved(new RRListEventArgs(tmpResponse, Status.Success, CommandType.Items_Read));
                                            // The next-page frame is 9 bytes: [0] 2, [1] 5, [2]
                                            // command, [3..6] position+1, [7..8] CRC. Byte 1 is
                                            // the frame length less four, here 9−4 = 5, and every
                                            // GP100 frame built in this file keeps that rule. For
                                            // example, a page that ended at position 40 makes the
                                            // next request ask for 41.
                                            byte[] tmpPosition = BitConverter.GetBytes(position + 1);
                                            toSend = new byte[9];
                                            toSend[1] = 5;
                                            toSend[2] = (byte)CommandList.PluReadNextCode;

                                            Array.Copy(tmpPosition, 0, toSend, 3, 4);
                                            // The CRC is taken while byte 0 is still zero, and the
                                            // 2 is written afterwards. Every frame built in this
                                            // file uses that order, so keep it when adding one.
                                            byte[] crc = CRCalculator.GetGP100CRC(toSend);
                                            toSend[0] = 2;
                                            toSend[7] = crc[0];
                                            toSend[8] = crc[1];
                                        }
                                        else
                                        {
                                            // The end reply is passed on as its response message,
                                            // still tagged Items_Read. It is the only event that
                                            // tells the handler the table is finished.
                                            readNextItem = false;
                                            OnResponseRecived(new RREventArgs(Module.Instance.GetResponseMessage(responseArray), Status.Success, type));
                                            DestroyWorker();
                                        }
                                    }
                                    else
                                    {
                                        // A CRC failure ends paging with no event. The pages
                                        // already delivered stand, and nothing tells the handler
                                        // the list is incomplete.
                                        readNextItem = false;
                                        DestroyWorker();
                                    }
                                }
                                else
                                {
                                    // A failed write ends paging the same way, with no event.
                                    readNextItem = false;
                                    DestroyWorker();
                                }
                            }
                            else
                            {
                                // Same paging outside PrinterMode, but every record is read with
                                // the short layout and the rows have six fields.
                                if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                                {
                                    CommandFrame frame = new CommandFrame();
                                    frame.ReceiveCommand();
                                    byte[] responseArray = frame.GetReceivedBytes();
                                    string responseString = frame.GetReceivedString();
                                    CommandFrame.SendGP100ConfirmationMessage();
                                    frame = null;

                                    if (CRCalculator.CheckGp100CRC(responseArray))
                                    {
                                        byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                        bool iterateThroughData = true;
                                        int position = 0;
                                        // The same end test as above: four data bytes or fewer
                                        // carries no records.
                                        if (data.Length > 4)
                                        {
                                            position = BitConverter.ToInt32(data, 0);

                                            int itemLength = data[4];
                                            int currentArrayPosition = 5;
                                            List<string> tmpResponse = new List<string>();

                                            // The short layout only: key 8, description
                                            // itemLength−14, department 4, group 1, tax byte 1.
                                            while (iterateThroughData)
                                            {
                                                string bulletKey = "";
                                                string description = "";
                                                int taxA = 0;
                                                int taxV = 0;
                                                int targetDepartment = 0;
                                                int departmentGroup = 0;
                                                byte[] keyBytes = new byte[8];
                                                Array.Copy(data, currentArrayPosition, keyBytes, 0, 8);
                                                bulletKey = BitConverter.ToInt64(keyBytes, 0).ToString();
                                                currentArrayPosition += 8;
                                                // For a 42-byte record this is a 28-byte
                                                // description.
                                                byte[] descriptionBytes = new byte[itemLength - 14];
                                                byte[] priceBytes = new byte[4];
                                                Array.Copy(data, currentArrayPosition, descriptionBytes, 0, itemLength - 14);
                                                description = HARCodeTable.EncodeGp100Bytes(descriptionBytes).Trim();
                                                currentArrayPosition += itemLength - 14;
                                                Array.Copy(data, currentArrayPosition, priceBytes, 0, 4);
                                                currentArrayPosition += 4;
                                                targetDepartment = BitConverter.ToInt32(priceBytes, 0);
                                                departmentGroup = data[currentArrayPosition];
                                                currentArrayPosition++;
                                                string mask = Module.Instance.GetBitString(data[currentArrayPosition]);
                                                taxA = Convert.ToInt32(mask.Substring(0, 4), 2);
                                                taxV = Convert.ToInt32(mask.Substring(4, 4), 2);
                                                currentArrayPosition++;

                                                // Six fields with no turnOverTax, matching the
                                                // six-field entries Items_Write_Selected sends
                                                // outside PrinterMode.
                                                tmpResponse.Add(bulletKey + ";" + description + ";" + targetDepartment + ";" + taxA + ";" + taxV + ";" + departmentGroup);
                                                if (currentArrayPosition < data.Length)
                                                {
                                                    itemLength = data[currentArrayPosition];
                                                    currentArrayPosition++;
                                                }
                                                else
                                                    iterateThroughData = false;
                                            }
                                            // Delivered per page, as in PrinterMode.
                                            OnResponseCustomListRecieved(new RRListEventArgs(tmpResponse, Status.Success, CommandType.Items_Read));
                                            byte[] tmpPosition = BitConverter.GetBytes(position + 1);
                                            toSend = new byte[9];
                                            toSend[1] = 5;
                                            toSend[2] = (byte)CommandList.PluReadNextCode;

                                            Array.Copy(tmpPosition, 0, toSend, 3, 4);
                                            byte[] crc = CRCalculator.GetGP100CRC(toSend);
                                            toSend[0] = 2;
                                            toSend[7] = crc[0];
                                            toSend[8] = crc[1];
                                        }
                                        else
                                        {
                                            readNextItem = false;
                                            OnResponseRecived(new RREventArgs(Module.Instance.GetResponseMessage(responseArray), Status.Success, type));
                                            DestroyWorker();
                                        }
                                    }
                                    else
                                    {
                                        readNextItem = false;
                                        DestroyWorker();
                                    }
                                }
                                else
                                {
                                    readNextItem = false;
                                    DestroyWorker();
                                }
                            }
                        }

                        break;

                    // Writes every CustomList entry as one GP100 frame and stops at the first
                    // entry that cannot be encoded or is refused. Because every add below is
                    // followed by a break, customWithError ends with at most one "reason;key"
                    // line, and an empty list means no entry was refused. An entry whose write or
                    // CRC check fails is passed over without a mark, and the loop goes on.
                    case CommandType.Items_Write_Selected:
                        List<string> customWithError = new List<string>();
                        string itemToProcess = "";
                        // Sent as the key when the first field is empty; reads report it as "-1".
                        long maxKeyValue = 281474976709632;
                        try
                        {
                            // Entries are read from the live Module.Instance.CustomList, not from
                            // a copy as in ReadCustomListSP, so the list must stay unchanged while
                            // this runs.
                            foreach (string currentItemToProcess in Module.Instance.CustomList)
                            {
                                itemToProcess = currentItemToProcess;
                                // Fields are split on ';', so a description that contains ';'
                                // changes the field count and the entry is refused below.
                                string[] properties = currentItemToProcess.Split(';');

                                string bulletKey = "";

                                // PrinterMode accepts seven-field and six-field entries. The other
                                // mode accepts only six fields and uses a different command byte.
                                if (Module.Instance.GPMode == GPMode.PrinterMode)
                                {
                                    // Seven-field entry,
                                    // key;description;department;taxA;taxV;group;turnOverTax, sent
                                    // in a 53-byte frame: [3..10] key, [11..42] description,
                                    // [43..46] department, [47] group, [48] tax byte, [49..50]
                                    // turnOverTax, [51..52] CRC. Byte 1 is 53−4 = 49.
                                    if (properties.Length == 7)
                                    {
                                        bulletKey = properties[0];

                                        toSend = new byte[53];
                                        toSend[1] = 49;
                                        toSend[2] = (byte)CommandList.ProgramPluPrinter;

                                        try
                                        {

                                            byte[] fieldBytes;
                                            // An empty key is the only case mapped to the limit
                                            // value. Any other text that is not a number makes
                                            // Convert.ToInt64 throw, and the catch below records
                                            // the entry as ERROR.
                                            if (bulletKey == "")
                                                fieldBytes = BitConverter.GetBytes(maxKeyValue);
                                            else
                                                fieldBytes = BitConverter.GetBytes(Convert.ToInt64(bulletKey));
                                            Array.Copy(fieldBytes, 0, toSend, 3, 8);
                                            fieldBytes = new byte[32];

                                            // A description that encodes to more than 32 bytes
                                            // makes Array.Copy throw. The catch then records the
                                            // entry as ERROR and the loop stops.
                                            byte[] characterDescriptionBytes = HARCodeTable.DecodeGp100Bytes(properties[1]);
                                            Array.Copy(characterDescriptionBytes, 0, fieldBytes, 0, characterDescriptionBytes.Length);
                                            // The rest of the 32-byte field is filled with byte
                                            // 32. The field is always sent whole.
                                            for (int c = characterDescriptionBytes.Length; c < fieldBytes.Length; c++)
                                            {
                                                fieldBytes[c] = 32;
                                            }
                                            Array.Copy(fieldBytes, 0, toSend, 11, 32);
                                            int targetDepartment = Convert.ToInt32(properties[2]);

                                            // A department of 0 is sent as 1, so 0 never reaches
                                            // the register.
                                            if (targetDepartment == 0)
                                                targetDepartment = 1;

                                            fieldBytes = BitConverter.GetBytes(targetDepartment);
                                            Array.Copy(fieldBytes, 0, toSend, 43, 4);

                                            // The two tax numbers are joined as bit strings and
                                            // parsed base 2 into one byte; the read side splits
                                            // that byte back into its first and last four bits. If
                                            // the joined string is not a base-2 number that fits a
                                            // byte, Convert.ToByte throws and the entry becomes
                                            // ERROR.
                                            string mask = Module.Instance.GetBitString(Convert.ToInt32(properties[3])) +
                                                Module.Instance.GetBitString(Convert.ToInt32(properties[4]));

                                            // The group must be 0 to 255, or Convert.ToByte throws
                                            // into the catch.
                                            toSend[47] = Convert.ToByte(Convert.ToInt32(properties[5]));
                                            toSend[48] = Convert.ToByte(mask, 2);

                                            // An empty seventh field is sent as two bytes of 255.
                                            // ToInt16 reads them back as -1, the value the read
                                            // side reports for records that lack the field.
                                            if (properties[6] == "")
                                            {
                                                toSend[49] = 255;
                                                toSend[50] = 255;
                                            }
                                            else
                                            {
                                                // Any other value must fit an Int16 (−32768 to
                                                // 32767).
                                                Int16 turnOverTax = Convert.ToInt16(properties[6]);
                                                fieldBytes = BitConverter.GetBytes(turnOverTax);
                                                Array.Copy(fieldBytes, 0, toSend, 49, 2);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            customWithError.Add("ERROR;" + bulletKey);
                                            break;
                                        }

                                        // The CRC is added only after the fields have been filled
                                        // without error. A refused entry has already left the loop
                                        // by break, so its frame is never sent.
                                        byte[] crc = CRCalculator.GetGP100CRC(toSend);
                                        toSend[0] = 2;
                                        toSend[51] = crc[0];
                                        toSend[52] = crc[1];
                                    }
                                    else if (properties.Length == 6)
                                    {
                                        bulletKey = properties[0];

                                        toSend = new byte[49];
                                        toSend[1] = 45; //45 ret 41 fisk
                                        toSend[2] = (byte)CommandList.ProgramPluPrinter;

                                        try
                                        {
                                            // An empty key is not mapped here, unlike the
                                            // seven-field form. Convert.ToInt64 throws and the
                                            // entry is recorded as ERROR.
                                            byte[] fieldBytes = BitConverter.GetBytes(Convert.ToInt64(bulletKey));
                                            Array.Copy(fieldBytes, 0, toSend, 3, 8);
                                            // The description field is 28 bytes here, so text that
                                            // encodes longer makes Array.Copy throw.
                                            fieldBytes = new byte[28];

                                            byte[] characterDescriptionBytes = HARCodeTable.DecodeGp100Bytes(properties[1]);
                                            Array.Copy(characterDescriptionBytes, 0, fieldBytes, 0, characterDescriptionBytes.Length);
                                            for (int c = characterDescriptionBytes.Length; c < fieldBytes.Length; c++)
                                            {
                                                fieldBytes[c] = 32;
                                            }
                                            Array.Copy(fieldBytes, 0, toSend, 11, 28);
                                            int targetDepartment = Convert.ToInt32(properties[2]);

                                            if (targetDepartment == 0)
                                                targetDepartment = 1;

                                            fieldBytes = BitConverter.GetBytes(targetDepartment);
                                            Array.Copy(fieldBytes, 0, toSend, 39, 4);

                                            string mask = Module.Instance.GetBitString(Convert.ToInt32(properties[3])) +
                                                Module.Instance.GetBitString(Convert.ToInt32(properties[4]));

                                            toSend[43] = Convert.ToByte(Convert.ToInt32(properties[5]));
                                            toSend[44] = Convert.ToByte(mask, 2);
                                            // The two bytes after the tax byte are always 255 in
                                            // the six-field form.
                                            toSend[45] = 255;
                                            toSend[46] = 255;
                                        }
                                        catch (Exception)
                                        {
                                            customWithError.Add("ERROR;" + bulletKey);
                                            break;
                                        }

                                        byte[] crc = CRCalculator.GetGP100CRC(toSend);
                                        toSend[0] = 2;
                                        toSend[47] = crc[0];
                                        toSend[48] = crc[1];
                                    }
                                    else
                                    {
                                        // Any other field count is refused under the first field
                                        // as its key, and the loop stops.
                                        if (properties.Length > 0)
                                            bulletKey = properties[0];
                                        customWithError.Add("ERROR;"+bulletKey);
                                        break;
                                    }
                                }
                                else
                                {
                                    // Outside PrinterMode only six-field entries are accepted.
                                    // Their frame has the same 49-byte layout as the six-field
                                    // PrinterMode frame, under the ProgramPlu command.
                                    if (properties.Length == 6)
                                    {
                                        bulletKey = properties[0];

                                        toSend = new byte[49];
                                        toSend[1] = 45; //45 ret 41 fisk
                                        toSend[2] = (byte)CommandList.ProgramPlu;

                                        try
                                        {
                                            byte[] fieldBytes = BitConverter.GetBytes(Convert.ToInt64(bulletKey));
                                            Array.Copy(fieldBytes, 0, toSend, 3, 8);
                                            fieldBytes = new byte[28];

                                            byte[] characterDescriptionBytes = HARCodeTable.DecodeGp100Bytes(properties[1]);
                                            Array.Copy(characterDescriptionBytes, 0, fieldBytes, 0, characterDescriptionBytes.Length);
                                            for (int c = characterDescriptionBytes.Length; c < fieldBytes.Length; c++)
                                            {
                                                fieldBytes[c] = 32;
                                            }
                                            Array.Copy(fieldBytes, 0, toSend, 11, 28);
                                            int targetDepartment = Convert.ToInt32(properties[2]);

                                            if (targetDepartment == 0)
                                                targetDepartment = 1;

                                            fieldBytes = BitConverter.GetBytes(targetDepartment);
                                            Array.Copy(fieldBytes, 0, toSend, 39, 4);

                                            string mask = Module.Instance.GetBitString(Convert.ToInt32(properties[3])) +
                                                Module.Instance.GetBitString(Convert.ToInt32(properties[4]));

                                            toSend[43] = Convert.ToByte(Convert.ToInt32(properties[5]));
                                            toSend[44] = Convert.ToByte(mask, 2);
                                            toSend[45] = 255;
                                            toSend[46] = 255;
                                        }
                                        catch (Exception)
                                        {
                                            customWithError.Add("ERROR;" + bulletKey);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (properties.Length > 0)
                                            bulletKey = properties[0];
                                        customWithError.Add("ERROR;" + bulletKey);
                                        break;
                                    }

                                    // Reached only by an entry that passed the block above, which
                                    // is the only kind that gets a CRC and is sent below.
                                    byte[] crc = CRCalculator.GetGP100CRC(toSend);
                                    toSend[0] = 2;
                                    toSend[47] = crc[0];
                                    toSend[48] = crc[1];
                                }

                                // Each built frame is written and its reply read and acknowledged.
                                // A failed write or CRC check leaves no trace and the next entry
                                // follows.
                                if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                                {
                                    CommandFrame frame = new CommandFrame();
                                    frame.ReceiveCommand();
                                    byte[] responseArray = frame.GetReceivedBytes();
                                    string responseString = frame.GetReceivedString();
                                    CommandFrame.SendGP100ConfirmationMessage();
                                    if (CRCalculator.CheckGp100CRC(responseArray))
                                    {
                                        byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                        string responseMessage = Module.Instance.GetResponseMessage(responseArray);
                                        // A reply message other than "OK" is recorded with the
                                        // entry's key and stops the loop. Each "OK" raises
                                        // ResponseRecived with empty text, so a handler can count
                                        // the entries written.
                                        if (responseMessage != "OK")
                                        {
                                            customWithError.Add(responseMessage+";"+bulletKey);
                                            break;
                                        }
                                        else
                                            OnResponseRecived(new RREventArgs("", Status.Success, type));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches anything thrown outside the per-field try, for example
                            // during the exchange itself. The entry being processed goes into the
                            // log, and the list gathered so far is still reported below.
                            EventLogger.WriteInfoToFile("Greska prilikom parsiranja fajla [" + itemToProcess + "] >" + ex.Message, true);
                        }
                        EventLogger.WriteInfoToFile("Write loop finished", true);
                        // Raised whatever happened above, tagged Items_Write_Selected. No
                        // DestroyWorker follows here; for a GP100 register that call would only
                        // set portStatus.
                        OnResponseCustomListRecieved(new RRListEventArgs(customWithError, Status.Success, type));
                        EventLogger.WriteInfoToFile("Response sent back", true);
                        break;

                    // Reads each key in CustomList with its own request. Every reply with a good
                    // CRC adds one row to custom and also raises ResponseRecived. A key that is
                    // not a number adds an ERROR entry and stops the loop; a failed write or CRC
                    // check just passes over that key.
                    case CommandType.Items_Read_Selected:
                        List<string> custom = new List<string>();
                        // The same limit as in Items_Read: reply keys at or above it are shown as
                        // "-1".
                        long maxValue1 = 281474976709632;
                        foreach (string currentItem in Module.Instance.CustomList)
                        {
                            string bulletKey = currentItem;


                            // 13-byte frame: [3..10] key, [11..12] CRC, and byte 1 is 13−4 = 9.
                            toSend = new byte[13];
                            toSend[1] = 9;
                            toSend[2] = (byte)CommandList.ReadPluByBarCode;

                            try
                            {
                                byte[] bulletKeyBytes;
                                // An empty key asks for the limit plus one, 281474976709633, one
                                // above the key Items_Write_Selected writes for an empty key.
                                if (bulletKey == "")
                                    bulletKeyBytes = BitConverter.GetBytes(maxValue1 + 1);
                                else
                                    bulletKeyBytes = BitConverter.GetBytes(Convert.ToInt64(bulletKey));
                                Array.Copy(bulletKeyBytes, 0, toSend, 3, 8);
                            }
                            catch (Exception)
                            {
                                custom.Add("ERROR;" + bulletKey);
                                break;
                            }

                            // The CRC is taken before byte 0 is set, as in every frame here.
                            byte[] crc = CRCalculator.GetGP100CRC(toSend);
                            toSend[0] = 2;
                            toSend[11] = crc[0];
                            toSend[12] = crc[1];

                            if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                            {
                                CommandFrame frame = new CommandFrame();
                                frame.ReceiveCommand();
                                byte[] responseArray = frame.GetReceivedBytes();
                                string responseString = frame.GetReceivedString();
                                CommandFrame.SendGP100ConfirmationMessage();
                                if (CRCalculator.CheckGp100CRC(responseArray))
                                {
                                    byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                    // In PrinterMode the payload length picks the layout. The
                                    // other mode always uses the short one.
                                    if (Module.Instance.GPMode == GPMode.PrinterMode)
                                    {
                                        string replyKey = "";

                                        //Display Name Variables
                                        string prikazNaz = "";

                                        //Tax Variables
                                        int _tar = 0;
                                        int _3valTar = 0;
                                        int SpeAkcCena = 0;
                                        int _tur = 0;

                                        //PriceType Variables
                                        short SifVrstePromoCena = -1;



                                        // A 48-byte payload uses the long layout: key 0..7,
                                        // description 8..39, department 40..43, group 44, tax byte
                                        // 45, two-byte field 46..47. Any other length is read with
                                        // the 42-byte layout, where the description is 8..35 and
                                        // the data ends at the tax byte 41. A shorter payload
                                        // throws into the catch.
                                        if (data.Length == 48)
                                        {
                                            byte[] keyBytes = new byte[8];
                                            Array.Copy(data, 0, keyBytes, 0, 8);
                                            long tmpLongKey = BitConverter.ToInt64(data, 0);
                                            if (tmpLongKey < maxValue1)
                                                replyKey = tmpLongKey.ToString();
                                            else
                                                replyKey = "-1";
                                            // Trailing 255 bytes are cut before the description is
                                            // decoded, as in Items_Read.
                                            byte[] descriptionBytes = new byte[32];
                                            Array.Copy(data, 8, descriptionBytes, 0, 32);
                                            int emptyCharsCount = 0;
                                            for (int j = descriptionBytes.Length - 1; j >= 0; j--)
                                            {
                                                if (descriptionBytes[j] == 255)
                                                    emptyCharsCount++;
                                                else
                                                    break;
                                            }
                                            byte[] descriptionTrimmedBytes = new byte[32 - emptyCharsCount];
                                            Array.Copy(descriptionBytes, 0, descriptionTrimmedBytes, 0, 32 - emptyCharsCount);
                                            prikazNaz = HARCodeTable.EncodeGp100Bytes(descriptionTrimmedBytes).Trim();
                                            // This is the same position that Items_Read reads as
                                            // the department, so the third field matches its rows.
                                            SpeAkcCena = BitConverter.ToInt32(data, 40);
                                            _tur = data[44];
                                            string mask = Module.Instance.GetBitString(data[45]);
                                            _tar = Convert.ToInt32(mask.Substring(0, 4), 2);
                                            _3valTar = Convert.ToInt32(mask.Substring(4, 4), 2);
                                            // Only the long layout fills this field. After a
                                            // 42-byte payload it stays -1.
                                            SifVrstePromoCena = BitConverter.ToInt16(data, 46);
                                        }
                                        else
                                        {
                                            // 42-byte layout: key 0..7, description 8..35,
                                            // department 36..39, group 40, tax byte 41.
                                            byte[] keyBytes = new byte[8];
                                            Array.Copy(data, 0, keyBytes, 0, 8);
                                            replyKey = BitConverter.ToInt64(data, 0).ToString();
                                            byte[] descriptionBytes = new byte[28];
                                            Array.Copy(data, 8, descriptionBytes, 0, 28);
                                            int emptyCharsCount = 0;
                                            for (int j = descriptionBytes.Length - 1; j >= 0; j--)
                                            {
                                                if (descriptionBytes[j] == 255)
                                                    emptyCharsCount++;
                                                else
                                                    break;
                                            }
                                            byte[] descriptionTrimmedBytes = new byte[28 - emptyCharsCount];
                                            Array.Copy(descriptionBytes, 0, descriptionTrimmedBytes, 0, 28 - emptyCharsCount);
                                            prikazNaz = HARCodeTable.EncodeGp100Bytes(descriptionTrimmedBytes).Trim();
                                            SpeAkcCena = BitConverter.ToInt32(data, 36);
                                            _tur = data[40];
                                            string mask = Module.Instance.GetBitString(data[41]);
                                            _tar = Convert.ToInt32(mask.Substring(0, 4), 2);
                                            _3valTar = Convert.ToInt32(mask.Substring(4, 4), 2);
                                        }

                                        // The same seven fields, in the same order, as the
                                        // Items_Read rows in PrinterMode.
                                        custom.Add(replyKey + ";" + prikazNaz + ";" + SpeAkcCena + ";" + _tar + ";" + _3valTar + ";" + _tur + ";" + SifVrstePromoCena);
                                        OnResponseRecived(new RREventArgs("", Status.Success, type));
                                    }
                                    else
                                    {
                                        // Outside PrinterMode every reply is read with the 42-byte
                                        // layout, and rows have six fields.
                                        string replyKey = "";

								        //Display Name Variables
								        string prikazNaz = "";

								        //Tax Variables
								        int _tar = 0;
								        int _3valTar = 0;
								        int SpeAkcCena = 0;
								        int _tur = 0;

                                        byte[] keyBytes = new byte[8];
                                        Array.Copy(data, 0, keyBytes, 0, 8);
                                        replyKey = BitConverter.ToInt64(data, 0).ToString();
                                        byte[] descriptionBytes = new byte[28];
                                        Array.Copy(data, 8, descriptionBytes, 0, 28);
                                        int emptyCharsCount = 0;
                                        for (int j = descriptionBytes.Length - 1; j >= 0; j--)
                                        {
                                            if (descriptionBytes[j] == 255)
                                                emptyCharsCount++;
                                            else
                                                break;
                                        }
                                        byte[] descriptionTrimmedBytes = new byte[28 - emptyCharsCount];
                                        Array.Copy(descriptionBytes, 0, descriptionTrimmedBytes, 0, 28 - emptyCharsCount);
                                        prikazNaz = HARCodeTable.EncodeGp100Bytes(descriptionTrimmedBytes).Trim();
                                        SpeAkcCena = BitConverter.ToInt32(data, 36);
                                        _tur = data[40];
                                        string mask = Module.Instance.GetBitString(data[41]);
                                        _tar = Convert.ToInt32(mask.Substring(0, 4), 2);
                                        _3valTar = Convert.ToInt32(mask.Substring(4, 4), 2);

                                        // Six fields, matching the short Items_Read rows.
                                        custom.Add(replyKey + ";" + prikazNaz + ";" + SpeAkcCena + ";" + _tar + ";" + _3valTar + ";" + _tur);
                                        OnResponseRecived(new RREventArgs("", Status.Success, type));
                                    }
                                }
                            }
                        }
                        // All rows go out together once the loop ends, tagged Items_Read_Selected.
                        OnResponseCustomListRecieved(new RRListEventArgs(custom, Status.Success, CommandType.Items_Read_Selected));
                        DestroyWorker();
                        break;
                    // Deletes each key in CustomList with its own 13-byte frame. Every reply with
                    // a good CRC adds "message;key" to response, so unlike the write case the list
                    // also holds the "OK" lines. The first message other than "OK" is kept and
                    // stops the loop.
                    case CommandType.Items_Delete_Selected:
                        response.Clear();
                        foreach (string currentItem in Module.Instance.CustomList)
                        {
                            string bulletKey = currentItem;
                            toSend = new byte[13];
                            toSend[1] = 9;
                            toSend[2] = (byte)CommandList.DeletePluByBarCode;

                            try
                            {
                                // An empty key is not mapped to a number here, unlike
                                // Items_Read_Selected. Convert.ToInt64 throws, and the entry stops
                                // the loop as ERROR.
                                byte[] bulletKeyBytes = BitConverter.GetBytes(Convert.ToInt64(bulletKey));
                                Array.Copy(bulletKeyBytes, 0, toSend, 3, 8);
                            }
                            catch (Exception)
                            {
                                response.Add("ERROR;" + bulletKey);
                                break;
                            }

                            byte[] crc = CRCalculator.GetGP100CRC(toSend);
                            toSend[0] = 2;
                            toSend[11] = crc[0];
                            toSend[12] = crc[1];

                            // A failed write or CRC check leaves no line for that key, and the
                            // next key follows.
                            if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                            {
                                CommandFrame frame = new CommandFrame();
                                frame.ReceiveCommand();
                                byte[] responseArray = frame.GetReceivedBytes();
                                string responseString = frame.GetReceivedString();
                                CommandFrame.SendGP100ConfirmationMessage();
                                if (CRCalculator.CheckGp100CRC(responseArray))
                                {
                                    string responseMessage = Module.Instance.GetResponseMessage(responseArray);
                                    response.Add(responseMessage + ";" + bulletKey);
                                    // The non-OK line was already added above, so it is the last
                                    // entry of the list.
                                    if (responseMessage != "OK")
                                    {
                                        break;
                                    }
                                    OnResponseRecived(new RREventArgs("", Status.Success, type));
                                }
                            }
                        }
                        OnResponseCustomListRecieved(new RRListEventArgs(response, Status.Success, type));
                        DestroyWorker();
                        break;
                    // READ_CASHIERS is sent as a ready-made frame. The payload holds ten 24-byte
                    // records, each with the level in byte 0, the number in bytes 1..3, the name
                    // in bytes 4..15 and eight bytes that are not read.
                    case CommandType.Operators_Read:
                        command = CommandBytes.READ_CASHIERS;
                        if (Module.Instance.SerialPort.Write(command) == Status.Success)
                        {
                            CommandFrame frame = new CommandFrame();
                            frame.ReceiveCommand();
                            byte[] responseArray = frame.GetReceivedBytes();
                            string responseString = frame.GetReceivedString();
                            CommandFrame.SendGP100ConfirmationMessage();
                            if (CRCalculator.CheckGp100CRC(responseArray))
                            {
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                int position = 1;
                                // Record i starts at (i−1)·24: record 3 at 48, record 10 at 216.
                                // The payload must therefore reach 240 bytes, or Array.Copy throws
                                // into the catch.
                                for (int i = 1; i <= 10; i++)
                                {
                                    string oper = "";
                                    byte[] operatorBytes = new byte[24];
                                    byte[] numberBytes = new byte[4];
                                    Array.Copy(data, position * 24 - 24, operatorBytes, 0, 24);
                                    // The three number bytes are read as an Int32 with a zero top
                                    // byte. Three bytes of 255 give 16777215, shown as "NN";
                                    // Operators_Write sends that same value back for "NN".
                                    Array.Copy(operatorBytes, 1, numberBytes, 0, 3);
                                    numberBytes[3] = 0;
                                    int operPos = BitConverter.ToInt32(numberBytes, 0);
                                    string operNum = operPos.ToString();
                                    if (operNum == "16777215")
                                        operNum = "NN";
                                    // The name is decoded with the GP100 character table, as its
                                    // write encodes it.
                                    byte[] nameBytes = new byte[12];
                                    Array.Copy(operatorBytes, 4, nameBytes, 0, 12);
                                    // Row format: name;number;level, the order Operators_Write
                                    // splits.
                                    oper = HARCodeTable.EncodeGp100Bytes(nameBytes).Trim() + ";" + operNum + ";" + operatorBytes[0];
                                    response.Add(oper);
                                    position++;
                                }
                            }
                            else
                            {
                                // A bad CRC shows the message and leaves the switch without the
                                // list event. A failed write, by contrast, still raises the event
                                // below, with an empty list.
                                MessageBox.Show(string.Format(Resources.sGreskaCRC), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                        // lastStatus is still the Success set at the start of this routine.
                        OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                        DestroyWorker();
                        break;
                    // Payload: eight 18-byte names at bytes 0..143, then eight 8-byte values from
                    // byte 144. The loop walks i = 1..8 twice, first for the names and then for
                    // the values appended to the same rows.
                    case CommandType.Department_Read:
                        command = CommandBytes.READ_DEPARTMENTS;
                        if (Module.Instance.SerialPort.Write(command) == Status.Success)
                        {
                            CommandFrame frame = new CommandFrame();
                            frame.ReceiveCommand();
                            byte[] responseArray = frame.GetReceivedBytes();
                            string responseString = frame.GetReceivedString();
                            CommandFrame.SendGP100ConfirmationMessage();
                            if (CRCalculator.CheckGp100CRC(responseArray))
                            {
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                int position = 1;
                                bool whichByte = true;
                                for (int i = 1; i < 9; i++)
                                {
                                    string oper = "";
                                    if (whichByte)
                                    {
                                        // Name i sits at (i−1)·18, so department 3 is at 36..53.
                                        byte[] descriptionBytes = new byte[18];
                                        Array.Copy(data, position * 18 - 18, descriptionBytes, 0, 18);
                                        oper = HARCodeTable.EncodeGp100Bytes(descriptionBytes).Trim();
                                        response.Add(oper);
                                        position++;
                                        // After the eighth name, i is set to 0 so the for loop's
                                        // i++ restarts it at 1 for the values, and position starts
                                        // over.
                                        if (i == 8)
                                        {
                                            i = 0;
                                            whichByte = false;
                                            position = 1;
                                        }
                                    }
                                    else
                                    {
                                        byte[] currentPriceBytes = new byte[8];
                                        // Value i sits at i·8 + 136: i = 1 gives 144 and i = 3
                                        // gives 160. The payload must reach 208 bytes.
                                        Array.Copy(data, position * 8 + 136, currentPriceBytes, 0, 8);
                                        long currentPrice = BitConverter.ToInt64(data, position * 8 + 136);
                                        // Appends ";value" to row i, so each row becomes
                                        // name;value.
                                        response[i - 1] = response[i - 1] + ";" + currentPrice.ToString();
                                        position++;
                                    }
                                }
                            }
                            else
                            {
                                // As for Operators_Read, a bad CRC leaves without the list event.
                                MessageBox.Show(string.Format(Resources.sGreskaCRC), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                        OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                        DestroyWorker();
                        break;
                    case CommandType.Items_Write:
                        break;
                    case CommandType.Items_Delete:
                        break;
                }
            }
            catch (ThreadAbortException)
            {
                // The user's cancel (DestroyWorker(true)) is not an error.
            }
            catch (Exception ex)
            {
                // Logged with the command type before the user sees the message.
                EventLogger.WriteInfoToFile("Greska [" + type + "] >" + ex.Message, true);
                // A reply that does not fit its command, such as one too short, is told as an
                // unknown reply, as the line protocol tells one.
                MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DestroyWorker();
            }
        }

        private void ReadCustomListNewSP()
        { 
        }

        /// <summary>
        /// Handles the GP100 single-frame commands and the multi-frame journal read. An exception
        /// ends the command without its event and is told as an unknown reply.
        /// </summary>
        private void ReadSingleNewSP()
        {
            // Reset so the events below report Success; nothing else in this routine changes it.
            lastStatus = Status.Success;
            try
            {

                // Reads the journal page by page into Module.Instance.JournalReceiptsList. Each
                // request carries the page number, JournalFrom and JournalTo. Each reply gives the
                // next page number in its first two bytes, followed by 20-byte records. Paging
                // stops on a reply with four data bytes or fewer, a failed CRC check or a failed
                // write; ResponseRecived is raised at the end in every case.
                if (type == CommandType.JournalRead)
                {

                    // Emptied first so receipts from an earlier read are not mixed in. The first
                    // page requested is whatever JournalPageNum holds on entry.
                    Module.Instance.JournalReceiptsList.Clear();
                    bool readPages = true;
                    while (readPages)
                    {
                        // 17-byte frame: [3..6] page number, [7..10] JournalFrom, [11..14]
                        // JournalTo, [15..16] CRC. Byte 1 is 17−4 = 13.
                        toSend = new byte[17];
                        toSend[1] = 13;
                        toSend[2] = (byte)CommandList.JournalRead;

                        // Only the low two bytes of the page number are sent, because bytes 2 and
                        // 3 are zeroed. JournalPageNum must be wider than 16 bits, or indexing
                        // byte 3 throws.
                        byte[] tmpJournalData = BitConverter.GetBytes(Module.Instance.JournalPageNum);
                        tmpJournalData[2] = 0;
                        tmpJournalData[3] = 0;

                        Array.Copy(tmpJournalData, 0, toSend, 3, 4);
                        // Only the first four bytes of JournalFrom and JournalTo are copied.
                        tmpJournalData = BitConverter.GetBytes(Module.Instance.JournalFrom);
                        Array.Copy(tmpJournalData, 0, toSend, 7, 4);
                        tmpJournalData = BitConverter.GetBytes(Module.Instance.JournalTo);
                        Array.Copy(tmpJournalData, 0, toSend, 11, 4);

                        byte[] crc = CRCalculator.GetGP100CRC(toSend);
                        toSend[0] = 2;
                        toSend[15] = crc[0];
                        toSend[16] = crc[1];

                        if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                        {
                            CommandFrame frame = new CommandFrame();
                            frame.ReceiveCommand();
                            byte[] responseArray = frame.GetReceivedBytes();
                            string responseString = frame.GetReceivedString();
                            CommandFrame.SendGP100ConfirmationMessage();
                            if (CRCalculator.CheckGp100CRC(responseArray))
                            {
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] dataForParsing = new byte[0];
                                // With four or more data bytes, the first two are the next page
                                // number, which the next request sends.
                                if (data.Length > 3)
                                {
                                    Module.Instance.JournalPageNum = BitConverter.ToInt16(data, 0);
                                }
                                // With more than four bytes, the records start at byte 4. Four or
                                // fewer means no records, and this is the last page.
                                if (data.Length > 4)
                                {
                                    dataForParsing = new byte[data.Length - 4];
                                    Array.Copy(data, 4, dataForParsing, 0, data.Length - 4);
                                }
                                else
                                    readPages = false;


                                // Never filled; the page event below carries it empty, and the
                                // parsed data goes into JournalReceiptsList.
                                List<string> custom = new List<string>();
                                bool iterateThroughData = false;
                                int position = 1;
                                byte[] singleOperation = new byte[20];

                                // Records are read only when at least one whole 20-byte record is
                                // present.
                                if (dataForParsing.Length >= 20)
                                    iterateThroughData = true;
                                while (iterateThroughData)
                                {
                                    // Record n starts at 20·(n−1). Its last byte, index 19, is the
                                    // operation code that picks the layout. Codes other than those
                                    // tested below are skipped.
                                    Array.Copy(dataForParsing, 20 * (position - 1), singleOperation, 0, 20);
                                    byte opCode = singleOperation[19];
                                    byte[] billNumberBytes = new byte[4];

                                    // Sale-line layout: bill number 0..3, quantity 4..7, price
                                    // 8..11, PLU 12..17, tax byte 18. Code 0x05 marks the line as
                                    // storno; 0x10 and 0x01 are read the same way without that
                                    // mark.
                                    if (opCode == 0x10 || opCode == 0x05 || opCode == 0x01)
                                    {
                                        byte[] quantityBytes = new byte[4];
                                        byte[] priceBytes = new byte[4];
                                        byte[] pluBytes = new byte[6];
                                        byte[] _tPLUBytes = new byte[8];

                                        Array.Copy(singleOperation, 0, billNumberBytes, 0, 4);
                                        Array.Copy(singleOperation, 4, quantityBytes, 0, 4);
                                        Array.Copy(singleOperation, 8, priceBytes, 0, 4);
                                        Array.Copy(singleOperation, 12, pluBytes, 0, 6);
                                        // The six PLU bytes are widened to eight with two zero top
                                        // bytes so ToInt64 can read them. For example, PLU bytes
                                        // 01 02 00 00 00 00 give 513.
                                        Array.Copy(pluBytes, 0, _tPLUBytes, 0, 6);
                                        _tPLUBytes[6] = 0;
                                        _tPLUBytes[7] = 0;
                                        byte taxByte = singleOperation[18];

                                        int billNumber = BitConverter.ToInt32(billNumberBytes, 0);
                                        int _tar = 0;
                                        int _3valTar = 0;

                                        // The tax byte is split into two four-bit halves, as in
                                        // the article records.
                                        string mask = Module.Instance.GetBitString(taxByte);
                                        _tar = Convert.ToInt32(mask.Substring(0, 4), 2);
                                        _3valTar = Convert.ToInt32(mask.Substring(4, 4), 2);

                                        long tPLU = BitConverter.ToInt64(_tPLUBytes, 0);

                                        SellingItem currentSelling = new SellingItem(billNumber.ToString(), tPLU.ToString(), BitConverter.ToInt32(priceBytes, 0), BitConverter.ToInt32(quantityBytes, 0), _tar.ToString(), _3valTar.ToString());
                                        if (opCode == 0x05) //storno
                                            currentSelling.IsStorno = true;

                                        // The dictionary lives across pages, so records of one
                                        // bill found on different pages end up in the same
                                        // Receipt. The first record of a bill creates its Receipt.
                                        if (Module.Instance.JournalReceiptsList.ContainsKey(billNumber))
                                        {
                                            Receipt tmpReceipt = null;
                                            Module.Instance.JournalReceiptsList.TryGetValue(billNumber, out tmpReceipt);
                                            if (tmpReceipt != null)
                                                tmpReceipt.AddSellingItem(currentSelling);
                                        }
                                        else
                                        {
                                            Receipt tmpReceipt = new Receipt();
                                            tmpReceipt.AddSellingItem(currentSelling);
                                            Module.Instance.JournalReceiptsList.Add(billNumber, tmpReceipt);
                                        }
                                    }
                                    else if (opCode == 0x02)
                                    { 
                                        // Payment layout: bill number 0..3, amount 4..11 as an
                                        // Int64, time 12..15 passed to GetDateTimeFromSpan,
                                        // payment type 16. Bytes 17 and 18 are not read.
                                        byte[] suma = new byte[8];
                                        byte[] vreme = new byte[4];
                                        Array.Copy(singleOperation, 0, billNumberBytes, 0, 4);
                                        Array.Copy(singleOperation, 4, suma, 0, 8);
                                        Array.Copy(singleOperation, 12, vreme, 0, 4);
                                        byte vidPlakanje = singleOperation[16];
                                        DateTime when_ = Module.Instance.GetDateTimeFromSpan(BitConverter.ToInt32(vreme, 0));

                                        int billNumber = BitConverter.ToInt32(billNumberBytes, 0);
                                   
                                        Payment tmpPayment = new Payment();
                                        tmpPayment.DateTime = Module.Instance.FormatDateTime(when_);
                                        tmpPayment.BillNumber = billNumber.ToString();
                                        tmpPayment.PaymentTypeId = vidPlakanje;
                                        long tmpAmount = BitConverter.ToInt64(suma, 0);
                                        tmpPayment.Amount = tmpAmount.ToString();

                                        if (Module.Instance.JournalReceiptsList.ContainsKey(billNumber))
                                        {
                                            Receipt tmpReceipt = null;
                                            Module.Instance.JournalReceiptsList.TryGetValue(billNumber, out tmpReceipt);
                                            if (tmpReceipt != null)
                                                tmpReceipt.AddPayment(tmpPayment);
                                        }
                                        else
                                        {
                                            Receipt tmpReceipt = new Receipt(); 
                                            tmpReceipt.AddPayment(tmpPayment);
                                            Module.Instance.JournalReceiptsList.Add(billNumber, tmpReceipt);
                                        }
                                    }
									else if (opCode == 4) //logovi na kasier
									{
										// Cashier-log layout: bill number 0..3, time 4..7, ten
										// bytes 8..17 decoded as Description, and byte 18 holding
										// the cashier number, level and log bit.
										byte[] time = new byte[4];
										byte[] reserved = new byte[10];
										Array.Copy(singleOperation, 0, billNumberBytes, 0, 4);
										Array.Copy(singleOperation, 4, time, 0, 4);
										Array.Copy(singleOperation, 8, reserved, 0, 10);
										byte levelKasier = singleOperation[18];

										string mask = Module.Instance.GetBitString(singleOperation[18]);
										// Bits 0–4 give the cashier number and bits 5–6 the level,
										// both kept as numbers. The bit string is reversed so that
										// index 0 is the least significant bit; bit 7 sets IsLog.
										string tmp = Convert.ToString(levelKasier, 2).PadLeft(8, '0');
										char[] charArray = tmp.ToCharArray();
										Array.Reverse(charArray);
										tmp = new string(charArray);

										// Worked through: byte 18 = 0xA3 = 163 gives 163 & 0x1F =
										// 3 as the number, (163 >> 5) & 3 = 1 as the level, and
										// bit 7 set, so IsLog is true.
										string kasierNum = (levelKasier & 0x1F).ToString();
										string logKasier = ((levelKasier >> 5) & 0x03).ToString();
										bool isStornoDel = false;
										if (tmp[7] == '1')
											isStornoDel = true;

										DateTime when_ = Module.Instance.GetDateTimeFromSpan(BitConverter.ToInt32(time, 0));

										int billNumber = BitConverter.ToInt32(billNumberBytes, 0);

										CashierLog tmpCashierLog = new CashierLog();
										tmpCashierLog.BillNumber = billNumber.ToString();
										tmpCashierLog.CashierLevel = logKasier;
										tmpCashierLog.CashierNumber = kasierNum;
										tmpCashierLog.IsLog = isStornoDel;
										tmpCashierLog.DateTime = Module.Instance.FormatDateTime(when_);
										tmpCashierLog.Description = HARCodeTable.EncodeGp100Bytes(reserved);

										if (Module.Instance.JournalReceiptsList.ContainsKey(billNumber))
										{
											Receipt tmpReceipt = null;
											Module.Instance.JournalReceiptsList.TryGetValue(billNumber, out tmpReceipt);
											if (tmpReceipt != null)
												tmpReceipt.AddCashierLog(tmpCashierLog);
										}
										else
										{
											Receipt tmpReceipt = new Receipt();
											tmpReceipt.AddCashierLog(tmpCashierLog);
											Module.Instance.JournalReceiptsList.Add(billNumber, tmpReceipt);
										}
									}
                                    // Stops once the next record would pass the end. With 60
                                    // bytes, records 1 to 3 are read; with 50 bytes, records 1 and
                                    // 2 are read and the last 10 bytes are left unread.
                                    position++;
                                    if ((20 * position) > dataForParsing.Length)
                                        iterateThroughData = false;
                                }

                                // Raised once per page as a page signal; the list it carries is
                                // always empty.
                                OnResponseCustomListRecieved(new RRListEventArgs(custom, Status.Success, type));
                            }
                            else
                                readPages = false;
                        }
                        else
                            readPages = false;

                    }
                    // Raised after the last page whatever ended paging, so a handler cannot tell
                    // from it whether the end reply came or a write or check failed.
                    OnResponseRecived(new RREventArgs("", Status.Success, type));
                    DestroyWorker();
                }
                else if (type == CommandType.Department_Write)
                {
                    // Sends the names in CustomList as one 149-byte frame: 3 + 8·18 = 147 bytes,
                    // then the CRC at 147..148, with 149−4 = 145 in byte 1. With fewer than eight
                    // names, the remaining fields stay zero. A ninth name makes Array.Copy throw
                    // into the catch.
                    toSend = new byte[149];
                    toSend[1] = 145;
                    toSend[2] = (byte)CommandList.Departments;
                    int index = 3;
                    foreach (string departmentName in Module.Instance.CustomList)
                    {
                        string departmentNameFormat = departmentName;
                        // Each name is padded with spaces, or cut, to exactly 18 characters before
                        // encoding.
                        if (departmentNameFormat.Length < 18)
                        {
                            for (; departmentNameFormat.Length < 18; departmentNameFormat += " ") ;
                        }
                        else if (departmentNameFormat.Length > 18)
                            departmentNameFormat = departmentNameFormat.Substring(0, 18);
                        byte[] departmentDetails = HARCodeTable.DecodeGp100Bytes(departmentNameFormat);

                        // DecodeGp100Bytes must give at least 18 bytes here, since 18 are copied.
                        Array.Copy(departmentDetails, 0, toSend, index, 18);
                        index += 18;
                       
                    }

                    byte[] crcc = CRCalculator.GetGP100CRC(toSend);
                    toSend[0] = 2;
                    toSend[147] = crcc[0];
                    toSend[148] = crcc[1];

                    if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                    {
                        CommandFrame frame = new CommandFrame();
                        frame.ReceiveCommand();
                        byte[] responseArray = frame.GetReceivedBytes();
                        string responseString = frame.GetReceivedString();
                        CommandFrame.SendGP100ConfirmationMessage();
                        // The reply is read, acknowledged and checked. ResponseRecived below is
                        // raised with Success whether or not the write or the check succeeded.
                        if (CRCalculator.CheckGp100CRC(responseArray))
                        { }
                    }
                    OnResponseRecived(new RREventArgs("", Status.Success, type));
                    DestroyWorker();
                }
                else if (type == CommandType.Operators_Write)
                {
                    // Fills bytes 16..23 of each record: six bytes of 32, then two of 255.
                    byte[] recordTail = { 32,32,32,32,32,32,255,255 };

                    // 245-byte frame with room for ten 24-byte records: 3 + 10·24 = 243, then the
                    // CRC at 243..244, with 245−4 = 241 in byte 1. Each CustomList entry is
                    // "name;number;level", the row format Operators_Read produces. Fewer than ten
                    // entries leave the remaining records zero, and an eleventh makes Array.Copy
                    // throw into the catch.
                    toSend = new byte[245];
                    toSend[1] = 241;
                    toSend[2] = (byte)CommandList.Cashiers;
                    int index = 3;
                    foreach (string oper in Module.Instance.CustomList)
                    {
                        // Each entry needs all three fields, or indexing operParam throws into the
                        // catch.
                        string[] operParam = oper.Split(';');
                        string operatorName = operParam[0];
                        // The name is padded with spaces, or cut, to exactly 12 characters.
                        if (operatorName.Length < 12)
                        {
                            for (; operatorName.Length < 12; operatorName += " ") ;
                        }
                        else if (operatorName.Length > 12)
                            operatorName = operatorName.Substring(0, 12);
                        byte[] operatorDetails = HARCodeTable.DecodeGp100Bytes(operatorName);

                        // "NN" becomes 16777215, three bytes of 255. Only the low three bytes of
                        // the number are copied, so it must lie in 0..16777215.
                        int idNum = 0;
                        if (operParam[1] == "NN")
                            idNum = 16777215;
                        else
                            idNum = Convert.ToInt32(operParam[1]);
                        byte[] numberBytes = BitConverter.GetBytes(idNum);
                        // The level is a decimal number, as Operators_Read gives it.
                        toSend[index] = Convert.ToByte(operParam[2]);
                        index++;
                        // The record layout mirrors the read: level at byte 0, number at 1..3,
                        // name at 4..15, tail at 16..23.
                        Array.Copy(numberBytes, 0, toSend, index, 3);
                        index+=3;
                        Array.Copy(operatorDetails, 0, toSend, index, 12);
                        index += 12;
                        Array.Copy(recordTail, 0, toSend, index, 8);
                        index += 8;
                    }

                    // The CRC is taken over the full 245 bytes with byte 0 still zero.
                    byte[] crcc = CRCalculator.GetGP100CRC(toSend);
                    toSend[0] = 2;
                    toSend[243] = crcc[0];
                    toSend[244] = crcc[1];

                    if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                    {
                        CommandFrame frame = new CommandFrame();
                        frame.ReceiveCommand();
                        byte[] responseArray = frame.GetReceivedBytes();
                        string responseString = frame.GetReceivedString();
                        CommandFrame.SendGP100ConfirmationMessage();
                        if (CRCalculator.CheckGp100CRC(responseArray))
                        {}
                    }
                    // Reports how many entries were sent, taken from CustomList, not anything from
                    // the reply.
                    OnResponseRecived(new RREventArgs(Module.Instance.CustomList.Count.ToString(), Status.Success, type));
                    DestroyWorker();
                }
                else
                {
                    // Every other type sends the caller's toSend unchanged and parses the single
                    // reply by type. The results go out through ResponseRecived as text with
                    // fields joined by ';'. The exceptions are JournalInfoRead, which passes raw
                    // bytes, and ReadHeader and ReadAdvertisement, which pass a list.
                    if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
                    {
                        CommandFrame frame = new CommandFrame();
                        frame.ReceiveCommand();
                        byte[] responseArray = frame.GetReceivedBytes();
                        string responseString = frame.GetReceivedString();
                        CommandFrame.SendGP100ConfirmationMessage();
                        // A reply that fails the check raises no event and shows no message; the
                        // routine just returns.
                        if (CRCalculator.CheckGp100CRC(responseArray))
                        {
                            if (type == CommandType.CashPrint)
                            {
                                // Only the fixed text "CashPrint" is passed on; the reply's
                                // content is not read.
                                OnResponseRecived(new RREventArgs("CashPrint", lastStatus, type));
                                DestroyWorker();
                            }                                
                            else if (type == CommandType.ReadCashInOut)
                            {
                                // Three Int64 values at bytes 0, 8 and 16, joined as "a;b;c". The
                                // payload must reach 24 bytes.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);

                                byte[] cashInOutBytes = new byte[8];
                                Array.Copy(data, 0, cashInOutBytes, 0, 8);
                                long cashInSum = BitConverter.ToInt64(cashInOutBytes, 0);
                                Array.Copy(data, 8, cashInOutBytes, 0, 8);
                                long backInTill = BitConverter.ToInt64(cashInOutBytes, 0);
                                Array.Copy(data, 16, cashInOutBytes, 0, 8);
                                long backInTillTurnover = BitConverter.ToInt64(cashInOutBytes, 0);
                                string cashInOut = cashInSum.ToString() + ";" + backInTill.ToString() + ";"+ backInTillTurnover.ToString();

                                OnResponseRecived(new RREventArgs(cashInOut, lastStatus, type));
                                DestroyWorker();
                            }                                
                            else if (type == CommandType.JournalDelete)
                            {
                                string response = Module.Instance.GetResponseMessage(responseArray);
                                // The event text is always "JournalDelete"; the reply itself is
                                // not passed on.
                                OnResponseRecived(new RREventArgs("JournalDelete", lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.JournalInfoRead)
                            {
                                // The first 12 payload bytes are passed on raw through the
                                // byte-array constructor.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] journalInfoBytes = new byte[12];
                                Array.Copy(data, 0, journalInfoBytes, 0, 12);
                                OnResponseRecived(new RREventArgs(journalInfoBytes, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ReadDeviceStatus)
                            {
                                // Nine fields: an Int16 from bytes 0..1, the six single bytes
                                // 2..7, then Int32 values from 8..11 and 12..15. The payload must
                                // reach 16 bytes.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] deviceStatusBytes = new byte[16];
                                int tmpBitWise = 0;
                                Array.Copy(data, 0, deviceStatusBytes, 0, 16);
                                string deviceStatus = BitConverter.ToInt16(deviceStatusBytes, 0).ToString();
                                tmpBitWise = deviceStatusBytes[2];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = deviceStatusBytes[3];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = deviceStatusBytes[4];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = deviceStatusBytes[5];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = deviceStatusBytes[6];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = deviceStatusBytes[7];
                                deviceStatus += ";" + tmpBitWise.ToString();
                                deviceStatus += ";" + BitConverter.ToInt32(deviceStatusBytes, 8).ToString();
                                deviceStatus += ";" + BitConverter.ToInt32(deviceStatusBytes, 12).ToString();
                                OnResponseRecived(new RREventArgs(deviceStatus, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.FiscalMemoryStatus)
                            {
                                // Fields: an Int16 from bytes 0..1, bytes 2, 3 and 4, two
                                // date-time texts, an 8-byte text and an ASCII text of up to nine
                                // characters. The payload must reach 41 bytes.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] fiscalMemoryBytes = new byte[41];
                                int tmpBitWise = 0;
                                String tempDateTime = "";
                                Array.Copy(data, 0, fiscalMemoryBytes, 0, 41);
                                string fiscalMemoryStatus = BitConverter.ToInt16(fiscalMemoryBytes, 0).ToString();
                                tmpBitWise = fiscalMemoryBytes[2];
                                fiscalMemoryStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = fiscalMemoryBytes[3];
                                fiscalMemoryStatus += ";" + tmpBitWise.ToString();
                                tmpBitWise = fiscalMemoryBytes[4];
                                fiscalMemoryStatus += ";" + tmpBitWise.ToString();

                                // The first date-time text is built from bytes 8, 9 and 10 joined
                                // by dots, then bytes 5, 6 and 7 joined by colons after a space.
                                // For example, bytes 5..7 = 9, 7, 0 give "09:07:00".
                                tmpBitWise = fiscalMemoryBytes[8];
                                tempDateTime = tmpBitWise.ToString();
                                // A one-digit value gets a leading zero, so 5 becomes "05". Values
                                // of 10 or more are written as they are.
                                String dateTimeConvert = tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime;                                    
                                tmpBitWise = fiscalMemoryBytes[9];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += "." + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[10];
                                // The third date part is the byte plus 2000, so it is always
                                // written with four digits.
                                tmpBitWise = 2000 + tmpBitWise;
                                dateTimeConvert += "." + tmpBitWise.ToString();
                                tmpBitWise = fiscalMemoryBytes[5];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += " " + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[6];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += ":" + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[7];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += ":" + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);

                                fiscalMemoryStatus += ";" + dateTimeConvert;

                                // The second date-time text uses the same scheme with bytes 14,
                                // 15, 16 and 11, 12, 13.
                                tmpBitWise = fiscalMemoryBytes[14];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert = tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime;
                                tmpBitWise = fiscalMemoryBytes[15];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += "." + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[16];
                                tmpBitWise = 2000 + tmpBitWise;
                                dateTimeConvert += "." + tmpBitWise.ToString();
                                tmpBitWise = fiscalMemoryBytes[11];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += " " + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[12];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += ":" + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);
                                tmpBitWise = fiscalMemoryBytes[13];
                                tempDateTime = tmpBitWise.ToString();
                                dateTimeConvert += ":" + (tempDateTime.Length == 1 ? "0" + tempDateTime : tempDateTime);

                                fiscalMemoryStatus += ";" + dateTimeConvert;



                                // Bytes 17..24 are decoded with the GP100 table; bytes 25..40 are
                                // read as ASCII.
                                byte[] charValue = new byte[8];
                                Array.Copy(data, 17, charValue, 0, 8);
                                fiscalMemoryStatus += ";" + HARCodeTable.EncodeGp100Bytes(charValue).Trim();
                                charValue = new byte[16];
                                Array.Copy(data, 25, charValue, 0, 16);
                                // Only the first 9 characters of the trimmed text are kept; a
                                // shorter PIB is kept whole.
                                string pib = Encoding.ASCII.GetString(charValue).Trim();
                                fiscalMemoryStatus += ";" + pib.Substring(0, Math.Min(9, pib.Length));
                                OnResponseRecived(new RREventArgs(fiscalMemoryStatus, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ReadModemStatus)
                            {
                                // Ten fields: four 24-byte ASCII texts at bytes 0, 24, 48 and 72,
                                // an Int16 from bytes 96..97, byte 98 as a number, the first three
                                // characters of byte 98's bit string, and finally byte 99. The
                                // payload must reach 100 bytes.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] modemBytes = new byte[100];
                                byte[] charBytes = new byte[24];
                                string currentData = "";
                                Array.Copy(data, 0, modemBytes, 0, 100);
                                Array.Copy(data, 0, charBytes, 0, 24);
                                string modemStatus = Encoding.ASCII.GetString(charBytes).Trim();
                                Array.Copy(data, 24, charBytes, 0, 24);
                                modemStatus += ";" + Encoding.ASCII.GetString(charBytes).Trim();
                                Array.Copy(data, 48, charBytes, 0, 24);
                                modemStatus += ";" + Encoding.ASCII.GetString(charBytes).Trim();
                                Array.Copy(data, 72, charBytes, 0, 24);
                                modemStatus += ";" + Encoding.ASCII.GetString(charBytes).Trim();
                                modemStatus += ";" + BitConverter.ToInt16(data, 96).ToString();
                                currentData = modemBytes[98].ToString();
                                modemStatus += ";" + currentData;
                                currentData = modemBytes[99].ToString();
                                // Byte 99's value was taken above; this reuses byte 98 to add its
                                // bit characters.
                                string mask = Module.Instance.GetBitString(modemBytes[98]);
                                modemStatus += ";" + mask[0] + ";" + mask[1] + ";" + mask[2];
                                modemStatus += ";" + currentData;
                                OnResponseRecived(new RREventArgs(modemStatus, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ReadDeviceSettings)
                            {
                                // Sixteen fields: each of the first eight payload bytes gives two
                                // numbers, from the first and the last four characters of its bit
                                // string, each parsed base 2 ("0011" gives 3).
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] deviceSettingsBytes = new byte[8];
                                int settingValue = 0;
                                Array.Copy(data, 0, deviceSettingsBytes, 0, 8);
                                string mask = Module.Instance.GetBitString(deviceSettingsBytes[0]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                string deviceSettings = settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[1]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[2]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[3]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[4]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[5]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[6]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                mask = Module.Instance.GetBitString(deviceSettingsBytes[7]);
                                settingValue = Convert.ToInt32(mask.Substring(0, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                settingValue = Convert.ToInt32(mask.Substring(4, 4), 2);
                                deviceSettings += ";" + settingValue.ToString();
                                OnResponseRecived(new RREventArgs(deviceSettings, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.WriteDeviceSettings)
                            {
                                // Only empty text is passed on; the reply is not read further.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string deviceSettingsConfirm = "";
                                OnResponseRecived(new RREventArgs(deviceSettingsConfirm, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.TimeRead)
                            {
                                // Bytes 3, 4 and 5 form the date part, with 2000 added to byte 5.
                                // Bytes 0, 1 and 2 form the time after a space. Each part below 10
                                // gets a leading zero, so bytes 0..2 = 9, 7, 0 give "09:07:00".
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                byte[] timeBytes = new byte[6];
                                int tmpTimeBitwise = 0;
                                String tempTime = "";
                                Array.Copy(data, 0, timeBytes, 0, 6);
                                tmpTimeBitwise = timeBytes[3];
                                tempTime = tmpTimeBitwise.ToString();
                                string timeConvert = tempTime.Length == 1 ? "0" + tempTime : tempTime;
                                tmpTimeBitwise = timeBytes[4];
                                tempTime = tmpTimeBitwise.ToString();
                                timeConvert += "." + (tempTime.Length == 1 ? "0" + tempTime : tempTime);
                                tmpTimeBitwise = timeBytes[5];
                                tmpTimeBitwise = 2000 + tmpTimeBitwise;
                                timeConvert += "." + tmpTimeBitwise.ToString();

                                tmpTimeBitwise = timeBytes[0];
                                tempTime = tmpTimeBitwise.ToString();
                                timeConvert += " " + (tempTime.Length == 1 ? "0" + tempTime : tempTime);
                                tmpTimeBitwise = timeBytes[1];
                                tempTime = tmpTimeBitwise.ToString();
                                timeConvert += ":" + (tempTime.Length == 1 ? "0" + tempTime : tempTime);
                                tmpTimeBitwise = timeBytes[2];
                                tempTime = tmpTimeBitwise.ToString();
                                timeConvert += ":" + (tempTime.Length == 1 ? "0" + tempTime : tempTime);

                                OnResponseRecived(new RREventArgs(timeConvert, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.GPRSSettingsUserRead)
                            {
                                // Only empty text is passed on for both GPRS reads.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string gp100Ip = "";
                                OnResponseRecived(new RREventArgs(gp100Ip, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.GPRSSettingsRead)
                            {
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string gp100Ip = "";
                                OnResponseRecived(new RREventArgs(gp100Ip, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.GPRSReset || type == CommandType.GPRSResetPUComand || type == CommandType.GPRSResetUserCmmand)
                            {
                                // The text is "OK" when the whole reply equals GP100OkBytes,
                                // "Jumper" when the payload is the single character 'L', and
                                // "NotOK" otherwise.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = "NotOK";
                                if (Module.Instance.ByteArraysEqual(responseArray, Module.Instance.GP100OkBytes))
                                    response = "OK";
                                else if (data.Length == 1 && data[0] == 'L')
                                    response = "Jumper";
                                OnResponseRecived(new RREventArgs(response, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ResetC || type == CommandType.ResetP)
                            {
                                // The text is "OK" only when the whole reply equals GP100OkBytes;
                                // anything else gives "NotOK".
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = "NotOK";
                                if (Module.Instance.ByteArraysEqual(responseArray, Module.Instance.GP100OkBytes))
                                    response = "OK";
                                OnResponseRecived(new RREventArgs(response, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.WriteHeader)
                            {
                                // The text passed on is the reply message from GetResponseMessage.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = Module.Instance.GetResponseMessage(responseArray);
                                OnResponseRecived(new RREventArgs(response, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.WriteAdvertisement)
                            {
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = Module.Instance.GetResponseMessage(responseArray);
                                OnResponseRecived(new RREventArgs(response, lastStatus, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ReadHeader)
                            {
                                // When GetResponseMessage gives "Unknown", the payload is parsed
                                // as eight header lines, each a flag byte followed by 18
                                // characters, with flags at offsets 0, 19, 38 and so on up to 133.
                                // Any other message becomes the list's only entry.
                                List<string> headerDetail = new List<string>();
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = Module.Instance.GetResponseMessage(responseArray);
                                if (response == "Unknown")
                                {
                                    byte[] characters = new byte[18];
                                    Array.Copy(data, 1, characters, 0, 18);
									// A flag of '?' gives "B;", 127 gives "R;", and any other byte
									// gives "F;". The decoded text follows, so each entry reads
									// like "F;text". The eighth line ends at byte 151, so the
									// payload must reach 152 bytes.
									if (data[0] == '?')
										response = "B;";
									else if (data[0] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 20, characters, 0, 18);
									if (data[19] == '?')
										response = "B;";
									else if (data[19] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 39, characters, 0, 18);
									if (data[38] == '?')
										response = "B;";
									else if (data[38] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 58, characters, 0, 18);
									if (data[57] == '?')
										response = "B;";
									else if (data[57] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 77, characters, 0, 18);
									if (data[76] == '?')
										response = "B;";
									else if (data[76] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 96, characters, 0, 18);
									if (data[95] == '?')
										response = "B;";
									else if (data[95] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 115, characters, 0, 18);
									if (data[114] == '?')
										response = "B;";
									else if (data[114] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                    Array.Copy(data, 134, characters, 0, 18);
									if (data[133] == '?')
										response = "B;";
									else if (data[133] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    headerDetail.Add(response);
                                }
                                else
                                    headerDetail.Add(response);
                                OnResponseListRecived(new RRListEventArgs(headerDetail, Status.Success, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.ReadAdvertisement)
                            {
                                // Same scheme as ReadHeader, but shifted by one byte. The flags
                                // are at 1, 20, 39 and so on up to 134, and byte 0 is not read.
                                // The payload must reach 153 bytes.
                                List<string> advertisementDetail = new List<string>();
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                string response = Module.Instance.GetResponseMessage(responseArray);
                                if (response == "Unknown")
                                {
                                    byte[] characters = new byte[18];
                                    Array.Copy(data, 2, characters, 0, 18);
									if (data[1] == '?')
										response = "B;";
									else if (data[1] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 21, characters, 0, 18);
									if (data[20] == '?')
										response = "B;";
									else if (data[20] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 40, characters, 0, 18);
									if (data[39] == '?')
										response = "B;";
									else if (data[39] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 59, characters, 0, 18);
									if (data[58] == '?')
										response = "B;";
									else if (data[58] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 78, characters, 0, 18);
									if (data[77] == '?')
										response = "B;";
									else if (data[77] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 97, characters, 0, 18);
									if (data[96] == '?')
										response = "B;";
									else if (data[96] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 116, characters, 0, 18);
									if (data[115] == '?')
										response = "B;";
									else if (data[115] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                    Array.Copy(data, 135, characters, 0, 18);
									if (data[134] == '?')
										response = "B;";
									else if (data[134] == 127)
										response = "R;";
									else
										response = "F;";
									response += HARCodeTable.EncodeGp100Bytes(characters).Trim();
                                    advertisementDetail.Add(response);
                                }
                                else
                                    advertisementDetail.Add(response);
                                OnResponseListRecived(new RRListEventArgs(advertisementDetail, Status.Success, type));
                                DestroyWorker();
                            }
                            else if (type == CommandType.Items_Delete)
                            {
                                // The text passed on is the reply message.
                                byte[] data = Module.Instance.GetDataFromReceivedArray(responseArray);
                                OnResponseRecived(new RREventArgs(Module.Instance.GetResponseMessage(responseArray), lastStatus, type));
                                DestroyWorker();
                            }
                            else
                            {
                                // Unhandled types get recieved, which this path never fills. It
                                // carries whatever the last ZENNOVIK read left there.
                                OnResponseRecived(new RREventArgs(recieved, lastStatus, type));
                                DestroyWorker();
                            }
                        }

                    }
                    else
                    {
                        // A failed write of the caller's frame is reported as a closed port, and
                        // no event is raised.
                        MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DestroyWorker();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // The user's cancel (DestroyWorker(true)) is not an error.
            }
            catch (Exception)
            {
                // A reply that does not fit its command, such as one too short, is told as an
                // unknown reply, as the line protocol tells one.
                MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DestroyWorker();
            }
        }

        /// <summary>
        /// Ends the worker and marks the port free. For a GP100 register the thread is aborted only
        /// when kill is true, so the routines' own calls just set portStatus and let the routine
        /// return. For other models any live worker is aborted. When a ZENNOVIK routine calls this
        /// on its own thread, Abort throws in that thread at once, so the two lines after it do not
        /// run there. SendReadSP's IsAlive test then lets the next call replace the ended thread.
        /// </summary>
        public void DestroyWorker(bool kill = false)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                // The ThreadAbortException catches in the GP100 routines take this abort quietly.
                if ( tWorker != null &&  tWorker.IsAlive && kill)
                {
                    tWorker.Abort();
                    tWorker = null;
                }
            }
            else
            {
                if (tWorker != null && tWorker.IsAlive)
                {
                    tWorker.Abort();
                    tWorker = null;
                }
            }
            // Set even when no worker existed.
            portStatus = true;
        }

        /// <summary>
        /// Sends one ZENNOVIK command and waits for its reply on the caller's thread. It returns "NO
        /// ANSWER" when the write or read fails.
        /// </summary>
        public string SendBasicSP(byte[] comm)
        {
            // Runs on the caller's thread and does not test for a running worker, which shares
            // recieved, lastStatus and type with this call. ReadPortt's retries use type as the
            // last command left it.
            if (Module.Instance.SerialPort.Write(comm) == Status.Success)
            {
                ReadPortt();
                if (lastStatus == Status.Success)
                {
                    // Returns the whole frame cut by DoRead as ASCII, with the LF, the CR and the
                    // two bytes after it included.
                    return Encoding.ASCII.GetString(recieved);
                }
            }
            return "NO ANSWER";
        }
        /// <summary>
        /// ZENNOVIK entry point. A finished worker is replaced; a running one gives ECRBusy.
        /// </summary>
        public Status SendReadSP(byte[] bytes, CommandType comType)
        {
            try
            {
                // The same dispatch is written twice: here for the first call, and below when the
                // previous worker has ended.
                if (tWorker == null)
                {
                    toSend = bytes;
                    type = comType;
                    // Eight types go to the list routine and five to the per-entry routine; every
                    // other type goes to ReadSP. Department_Read goes to ReadSP here, unlike in
                    // SendReadNewSP, and Operators_Write uses the per-entry routine here, not a
                    // single frame.
                    if (type == CommandType.Items_Read || type == CommandType.Operators_Read || type == CommandType.Cliche_Read || type == CommandType.ItemsReport || type == CommandType.DetailItemsReport || type == CommandType.GroupsReport || type == CommandType.StandReport || type == CommandType.OperatorRegister)
                        tWorker = new Thread(new ThreadStart(ReadListSP));
                    else if (type == CommandType.Items_Read_Selected || type == CommandType.Items_Write_Selected || type == CommandType.Cliche_Write || type == CommandType.Items_Delete_Selected || type == CommandType.Operators_Write)
                        tWorker = new Thread(new ThreadStart(ReadCustomListSP));
                    else
                        tWorker = new Thread(new ThreadStart(ReadSP));
                    // Cleared before Start; the routines that set it true at their start do so on
                    // the worker.
                    portStatus = false;
                    tWorker.Start();
                    return Status.Success;
                }
                else if(!tWorker.IsAlive)
                {
                    // Reached when the last worker has ended, including one that aborted itself
                    // through DestroyWorker and left its reference behind.
                    toSend = bytes;
                    type = comType;
                    if (type == CommandType.Items_Read || type == CommandType.Operators_Read || type == CommandType.Cliche_Read || type == CommandType.ItemsReport || type == CommandType.DetailItemsReport || type == CommandType.GroupsReport || type == CommandType.StandReport || type == CommandType.OperatorRegister)
                        tWorker = new Thread(new ThreadStart(ReadListSP));
                    else if (type == CommandType.Items_Read_Selected || type == CommandType.Items_Write_Selected || type == CommandType.Cliche_Write || type == CommandType.Items_Delete_Selected || type == CommandType.Operators_Write)
                        tWorker = new Thread(new ThreadStart(ReadCustomListSP));
                    else
                        tWorker = new Thread(new ThreadStart(ReadSP));
                    portStatus = false;
                    tWorker.Start();
                    return Status.Success;
                }
                else
                    return Status.ECRBusy;
            }
            catch (Exception)
            {
                // Thread creation and start are the only steps here that can throw.
                EventLogger.WriteInfoToFile("**** Greska prilikom kreiranja threda za slanje/citanje bts....", true);
                return Status.ECRBusy;
            }
        }
        /// <summary>
        /// Handles ZENNOVIK per-entry commands. Each entry is sent as LF, two command characters, ';',
        /// fields, ';', CR. The CRC from crc.BuildCRC is appended after Module.Instance.InitECR.
        /// </summary>
        private void ReadCustomListSP()
        {
            // Counts accepted replies. It appears in each log line and is the number sent with
            // ResponseCommandExecuted.
            int position = 0;
            portStatus = true;
            // Drops stale bytes in both directions before the first frame is sent.
            Module.Instance.SerialPort.DiscardInBuffer();
            Module.Instance.SerialPort.DiscardOutBuffer();

            // Holds the raw reply frames that were accepted, in the order they came.
            List<byte[]> response = new List<byte[]>();
            // The worker walks its own copy of the list: a screen that refills CustomList for a
            // command given while this one runs (that command gets ECRBusy) changes nothing here.
            string[] customList = Module.Instance.CustomList.ToArray();

            switch (type)
            {
                // Reads the article with each number in the copied list. A reply starting with 68
                // or 69 ends the loop without a message, and the frames read so far are still
                // reported.
                case CommandType.Items_Read_Selected:
                    foreach (string item in customList)
                    {
                        // The number field holds one to five digit bytes. The frame grows by one
                        // byte per digit, so "42" makes an 8-byte frame: LF, 73, 48, ';', the two
                        // digit bytes, ';', CR.
                        if (item.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else if (item.Length == 2)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else if (item.Length == 3)
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }
                        else if (item.Length == 4)
                        {
                            toSend = new byte[10];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(item.Substring(3, 1));
                            toSend[8] = 59;
                            toSend[9] = 13;
                        }
                        else
                        {
                            // Five or more characters land here, and only the first five are sent.
                            toSend = new byte[11];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(item.Substring(3, 1));
                            toSend[8] = Commands.ZENNOVIKNumBytes(item.Substring(4, 1));
                            toSend[9] = 59;
                            toSend[10] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        // Every message is logged before it is sent.
                        EventLogger.WriteInfoToFile("Read CustomItems(" + position + ") -> " + Encoding.ASCII.GetString(objedini), true);
                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            // ReadPortt fills recieved and lastStatus, resending the last command
                            // when a read fails.
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    // recieved[1] is the byte just after the frame's LF.
                                    if (recieved[1] == 68 || recieved[1] == 69)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        string tmpResponse = Encoding.ASCII.GetString(recieved);
                                        string[] tmpArray = tmpResponse.Split(';');
                                        // A data reply needs more than eight ';' fields. It counts
                                        // only when the 6th, 8th and 9th fields from the end are
                                        // all non-empty. Otherwise it is dropped without a message
                                        // and the loop goes on.
                                        if (tmpArray.Length > 8)
                                        {
                                            if (tmpArray[tmpArray.Length - 6] != "" && tmpArray[tmpArray.Length - 8] != "" && tmpArray[tmpArray.Length - 9] != "")
                                            {
                                                position++;
                                                response.Add(recieved);
                                                OnCommandExecuted(new CommExeEventArgs(position, lastStatus, type));
                                            }
                                        }
                                        else
                                        {
                                            // Eight fields or fewer shows the unknown-reply
                                            // message and stops the loop.
                                            MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }

                            }
                            else
                            {
                                // Each read failure shows its own message and stops the loop. The
                                // list event below still fires with the frames so far.
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    // Raised after the loop, however it ended. After a CRC or format stop,
                    // lastStatus is still Success.
                    OnResponseCustomListRecieved(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();
                    break;

                // Sends each entry's text unchanged between the four header bytes (LF, 87, 48,
                // ';') and the closing ';' and CR. A reply of 68 counts the entry; 69 shows a
                // message naming the entry and stops; anything else is an unknown reply.
                case CommandType.Items_Write_Selected:
                    foreach (string item in customList)
                    {
                        // The frame is the entry's ASCII byte count plus six, so "12;AB" makes an
                        // 11-byte frame. Characters outside ASCII are sent as '?' by
                        // Encoding.ASCII.
                        toSend = new byte[(Encoding.ASCII.GetByteCount(item) + 6)];
                        toSend[0] = 10;
                        toSend[1] = 87;
                        toSend[2] = 48;
                        toSend[3] = 59;
                        int arrPos = Encoding.ASCII.GetBytes(item, 0, item.Length, toSend, 4);
                        toSend[toSend.Length - 2] = 59;
                        toSend[toSend.Length - 1] = 13;

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Write CustomItems(" + position + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    // Only the byte after the LF is tested; the rest of the reply
                                    // is kept unread in response.
                                    if (recieved[1] == 68)
                                    {
                                        position++;
                                        response.Add(recieved);
                                        OnCommandExecuted(new CommExeEventArgs(position, lastStatus, type));
                                    }
                                    else if (recieved[1] == 69)
                                    {
                                        MessageBox.Show(string.Format(Resources.sGreskaUpisArtik,item), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                    else
                                    {
                                        MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseCustomListRecieved(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;

                // Deletes each number in the copied list with the same frame shape as
                // Items_Read_Selected, under the command bytes 67 and 48. A reply of 68 counts the
                // entry, 69 shows a message naming it and stops, and anything else is an unknown
                // reply.
                case CommandType.Items_Delete_Selected:
                    foreach (string item in customList)
                    {
                        if (item.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 67;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else if (item.Length == 2)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 67;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else if (item.Length == 3)
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 67;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }
                        else if (item.Length == 4)
                        {
                            toSend = new byte[10];
                            toSend[0] = 10;
                            toSend[1] = 67;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(item.Substring(3, 1));
                            toSend[8] = 59;
                            toSend[9] = 13;
                        }
                        else
                        {
                            toSend = new byte[11];
                            toSend[0] = 10;
                            toSend[1] = 67;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(item.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(item.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(item.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(item.Substring(3, 1));
                            toSend[8] = Commands.ZENNOVIKNumBytes(item.Substring(4, 1));
                            toSend[9] = 59;
                            toSend[10] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Delete CustomItems(" + position + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68)
                                    {
                                        position++;
                                        response.Add(recieved);
                                        OnCommandExecuted(new CommExeEventArgs(position, lastStatus, type));
                                    }
                                    else if (recieved[1] == 69)
                                    {
                                        MessageBox.Show(string.Format(Resources.sGreskaBrisanjeArtikla, item), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                    else
                                    {
                                        MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseCustomListRecieved(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;

                // Sends each entry's text as in Items_Write_Selected, with command bytes 87 and
                // 50; the replies are handled the same way.
                case CommandType.Operators_Write:
                    foreach (string item in customList)
                    {
                        toSend = new byte[(Encoding.ASCII.GetByteCount(item) + 6)];
                        toSend[0] = 10;
                        toSend[1] = 87;
                        toSend[2] = 50;
                        toSend[3] = 59;
                        int arrPos = Encoding.ASCII.GetBytes(item, 0, item.Length, toSend, 4);
                        toSend[toSend.Length - 2] = 59;
                        toSend[toSend.Length - 1] = 13;

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Write Operators" + position + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68)
                                    {
                                        position++;
                                        response.Add(recieved);
                                        OnCommandExecuted(new CommExeEventArgs(position, lastStatus, type));
                                    }
                                    else if (recieved[1] == 69)
                                    {
                                        MessageBox.Show(string.Format(Resources.sGreskaBrisanjeOperatora, item), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                    else
                                    {
                                        MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseCustomListRecieved(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Sends each entry's text with command bytes 87 and 54. The loop runs by index so
                // that a refusal can jump ahead.
                case CommandType.Cliche_Write:
                    for (int i = 0; i < customList.Length; i++)
                    {
                        string tmpItem = customList[i];
                        toSend = new byte[(Encoding.ASCII.GetByteCount(tmpItem) + 6)];
                        toSend[0] = 10;
                        toSend[1] = 87;
                        toSend[2] = 54;
                        toSend[3] = 59;
                        int arrPos = Encoding.ASCII.GetBytes(tmpItem, 0, tmpItem.Length, toSend, 4);
                        toSend[toSend.Length - 2] = 59;
                        toSend[toSend.Length - 1] = 13;

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Write Clishe" + position + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68)
                                    {
                                        position++;
                                        response.Add(recieved);
                                        OnCommandExecuted(new CommExeEventArgs(position, lastStatus, type));
                                    }
                                    else if (recieved[1] == 69)
                                    {
                                        // When the refused entry's first field is 1, i becomes 7,
                                        // and the for loop's i++ makes index 8 the next entry
                                        // sent. Any other refused entry shows a message and stops.
                                        // For example, a refusal at index 0 with first field "1"
                                        // skips indices 1 to 7.
                                        string[] tmpResponse = tmpItem.Split(';');
                                        if (Convert.ToInt32(tmpResponse[0]) == 1)
                                        {
                                            i = 7;
                                        }
                                        else
                                        {
                                            MessageBox.Show(string.Format(Resources.sGreskaBrisanjeOperatora, tmpItem), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseCustomListRecieved(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Types not handled here send nothing and only reset the worker state.
                default:
                    DestroyWorker();
                    break;
            }

        }

        /// <summary> This function is used to read list commands from serial port.
        /// </summary>
        private void ReadListSP()
        {
            // Marks the port free at the start and drops stale bytes before the first frame.
            portStatus = true;
            Module.Instance.SerialPort.DiscardInBuffer();
            Module.Instance.SerialPort.DiscardOutBuffer();

            // Holds the raw frames kept, in the order they came.
            List<byte[]> response = new List<byte[]>();

            switch (type)
            {
                // Pages through the articles by number. counter starts at "1", and each data reply
                // gives in its second field the number it answered; the next request asks for that
                // number plus one. A reply starting with 68 or 69 ends the loop.
                case CommandType.Items_Read:
                    bool readNextItem = true;
                    string counter = "1";
                    // Counts the rows kept; it is sent as the progress number and logged with each
                    // request.
                    int control = 0;
                    while (readNextItem)
                    {
                        // The number is sent as one to five digit bytes, as in ReadCustomListSP.
                        if (counter.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counter);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else if (counter.Length == 2)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counter.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counter.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else if (counter.Length == 3)
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counter.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counter.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counter.Substring(2, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }
                        else if (counter.Length == 4)
                        {
                            toSend = new byte[10];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counter.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counter.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counter.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counter.Substring(3, 1));
                            toSend[8] = 59;
                            toSend[9] = 13;
                        }
                        else
                        {
                            toSend = new byte[11];
                            toSend[0] = 10;
                            toSend[1] = 73;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counter.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counter.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counter.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counter.Substring(3, 1));
                            toSend[8] = Commands.ZENNOVIKNumBytes(counter.Substring(4, 1));
                            toSend[9] = 59;
                            toSend[10] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Read Items(" + control + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68 || recieved[1] == 69)
                                    {
                                        readNextItem = false;
                                        break;
                                    }
                                    else
                                    {
                                        string allData2 = Encoding.ASCII.GetString(recieved);
                                        string[] tmpArray = allData2.Split(';');
                                        if (tmpArray.Length > 8)
                                        {
                                            // A reply whose third field is empty is not kept or
                                            // counted, but paging still moves on past it.
                                            if (tmpArray[2] != "")
                                            {
                                                control++;
                                                response.Add(recieved);
                                                OnCommandExecuted(new CommExeEventArgs(control, lastStatus, type));
                                            }
                                            // For example, a reply whose second field is "7" makes
                                            // the next request ask for "8", so gaps in the
                                            // numbering are skipped.
                                            counter = (Convert.ToInt32(tmpArray[1]) + 1).ToString();
                                        }
                                        else
                                        {
                                            MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();
                    break;

                // Sends 30 requests, numbered 1 to 30, with command bytes 82 and 50. Every reply
                // with a good CRC is kept whatever its content; the first failure stops the loop.
                case CommandType.Operators_Read:
                    for (int i = 1; i < 31; i++)
                    {
                        string counterr = i.ToString();
                        // Numbers 1 to 9 use a 7-byte frame, and 10 to 30 an 8-byte one.
                        if (counterr.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 50;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 50;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Read Operator(" + i + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    response.Add(recieved);
                                    OnCommandExecuted(new CommExeEventArgs(i, lastStatus, type));
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }

                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Sends 12 requests, numbered 1 to 12, with command bytes 82 and 54, and keeps
                // every reply with a good CRC.
                case CommandType.Cliche_Read:
                    for (int i = 1; i < 13; i++)
                    {
                        string counterr = i.ToString();
                        if (counterr.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 54;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 54;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Read Cliche(" + i + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    response.Add(recieved);
                                    OnCommandExecuted(new CommExeEventArgs(i, lastStatus, type));
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }

                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Pages through the report rows with command bytes 84 and 48. control1 counts the
                // requests sent, not the rows kept, so progress numbers can skip. The next row
                // number comes from the 12th field from the end, plus one.
                case CommandType.ItemsReport:
                    bool readNextReportRow = true;
                    string counterr1 = "1";
                    int control1 = 0;
                    while (readNextReportRow)
                    {
                        control1++;
                        if (counterr1.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr1);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else if (counterr1.Length == 2)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr1.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr1.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else if (counterr1.Length == 3)
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr1.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr1.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr1.Substring(2, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }
                        else if (counterr1.Length == 4)
                        {
                            toSend = new byte[10];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr1.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr1.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr1.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counterr1.Substring(3, 1));
                            toSend[8] = 59;
                            toSend[9] = 13;
                        }
                        else
                        {
                            toSend = new byte[11];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr1.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr1.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr1.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counterr1.Substring(3, 1));
                            toSend[8] = Commands.ZENNOVIKNumBytes(counterr1.Substring(4, 1));
                            toSend[9] = 59;
                            toSend[10] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Read ItemsReport(" + control1 + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68 || recieved[1] == 69)
                                    {
                                        readNextReportRow = false;
                                        break;
                                    }
                                    else
                                    {
                                        string allData2 = Encoding.ASCII.GetString(recieved);
                                        string[] tmpArray = allData2.Split(';');
                                        // A reply needs more than five fields here. The row number
                                        // below is read from the 12th field from the end, so a
                                        // reply of fewer than twelve fields makes that index
                                        // throw.
                                        if (tmpArray.Length > 5)
                                        {
                                            // A row is kept only when the 3rd and 2nd fields from
                                            // the end are non-empty. Paging goes on either way.
                                            if (tmpArray[tmpArray.Length - 3] != "" && tmpArray[tmpArray.Length - 2] != "")
                                            {
                                                response.Add(recieved);
                                                OnCommandExecuted(new CommExeEventArgs(control1, lastStatus, type));
                                            }

                                            // For example, with 14 fields the row number is field
                                            // index 2; if it reads "5", the next request asks for
                                            // "6".
                                            counterr1 = (Convert.ToInt32(tmpArray[tmpArray.Length - 12]) + 1).ToString();
                                        }
                                        else
                                        {
                                            MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Pages through the same report rows as ItemsReport. For each kept row it also
                // reads the article named in the row's second field and joins both replies into
                // one entry. Any failure in either exchange stops the whole report.
                case CommandType.DetailItemsReport:
                    bool readNextDetailRow = true;
                    string counterr2 = "1";
                    int control2 = 0;
                    while (readNextDetailRow)
                    {
                        // Counts the report requests; it is sent as the progress number of each
                        // joined entry.
                        control2++;

                        // NA OVAJ NACIN TUKA DVA PAKETI SE PRATAT. JA OD SITE ITEMOT KO TRANFESIRA . SDA MOZE DA IMA I DETAIL I BEZ
                        // PA NE MOZE DA SE VERUVA NA BROJOT NA PODATOCITE
                        if (counterr2.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr2);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else if (counterr2.Length == 2)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr2.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr2.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else if (counterr2.Length == 3)
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr2.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr2.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr2.Substring(2, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }
                        else if (counterr2.Length == 4)
                        {
                            toSend = new byte[10];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr2.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr2.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr2.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counterr2.Substring(3, 1));
                            toSend[8] = 59;
                            toSend[9] = 13;
                        }
                        else
                        {
                            toSend = new byte[11];
                            toSend[0] = 10;
                            toSend[1] = 84;
                            toSend[2] = 48;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr2.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr2.Substring(1, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr2.Substring(2, 1));
                            toSend[7] = Commands.ZENNOVIKNumBytes(counterr2.Substring(3, 1));
                            toSend[8] = Commands.ZENNOVIKNumBytes(counterr2.Substring(4, 1));
                            toSend[9] = 59;
                            toSend[10] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);
                        EventLogger.WriteInfoToFile("Read ItemsReportDetail(" + control2 + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                if (crc.CheckCRC(recieved))
                                {
                                    if (recieved[1] == 68 || recieved[1] == 69)
                                    {
                                        readNextDetailRow = false;
                                        break;
                                    }
                                    else
                                    {
                                        string allData2 = Encoding.ASCII.GetString(recieved);
                                        string[] tmpArray = allData2.Split(';');
                                        if (tmpArray.Length > 5)
                                        {
                                            if (tmpArray[tmpArray.Length - 3] != "" && tmpArray[tmpArray.Length - 2] != "")
                                            {
                                                bool madeDetailPosition = true;
                                                //detail preglad
                                                string reportFields = allData2.Remove(0, tmpArray[0].Length + 1);
                                                reportFields = reportFields.Remove(reportFields.Length -tmpArray[tmpArray.Length-1].Length, tmpArray[tmpArray.Length-1].Length);
                                                byte[] firstPartCommandBytes = Encoding.ASCII.GetBytes(reportFields);
                                                // The article number from the report row is sent as
                                                // one to five digit bytes with command bytes 73 and
                                                // 48, the Items_Read request.
                                                if (tmpArray[1].Length == 1)
                                                {
                                                    toSend = new byte[7];
                                                    toSend[0] = 10;
                                                    toSend[1] = 73;
                                                    toSend[2] = 48;
                                                    toSend[3] = 59;
                                                    toSend[4] = Commands.ZENNOVIKNumBytes(tmpArray[1]);
                                                    toSend[5] = 59;
                                                    toSend[6] = 13;
                                                }
                                                else if (tmpArray[1].Length == 2)
                                                {
                                                    toSend = new byte[8];
                                                    toSend[0] = 10;
                                                    toSend[1] = 73;
                                                    toSend[2] = 48;
                                                    toSend[3] = 59;
                                                    toSend[4] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(0, 1));
                                                    toSend[5] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(1, 1));
                                                    toSend[6] = 59;
                                                    toSend[7] = 13;
                                                }
                                                else if (tmpArray[1].Length == 3)
                                                {
                                                    toSend = new byte[9];
                                                    toSend[0] = 10;
                                                    toSend[1] = 73;
                                                    toSend[2] = 48;
                                                    toSend[3] = 59;
                                                    toSend[4] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(0, 1));
                                                    toSend[5] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(1, 1));
                                                    toSend[6] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(2, 1));
                                                    toSend[7] = 59;
                                                    toSend[8] = 13;
                                                }
                                                else if (tmpArray[1].Length == 4)
                                                {
                                                    toSend = new byte[10];
                                                    toSend[0] = 10;
                                                    toSend[1] = 73;
                                                    toSend[2] = 48;
                                                    toSend[3] = 59;
                                                    toSend[4] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(0, 1));
                                                    toSend[5] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(1, 1));
                                                    toSend[6] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(2, 1));
                                                    toSend[7] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(3, 1));
                                                    toSend[8] = 59;
                                                    toSend[9] = 13;
                                                }
                                                else
                                                {
                                                    toSend = new byte[11];
                                                    toSend[0] = 10;
                                                    toSend[1] = 73;
                                                    toSend[2] = 48;
                                                    toSend[3] = 59;
                                                    toSend[4] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(0, 1));
                                                    toSend[5] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(1, 1));
                                                    toSend[6] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(2, 1));
                                                    toSend[7] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(3, 1));
                                                    toSend[8] = Commands.ZENNOVIKNumBytes(tmpArray[1].Substring(4, 1));
                                                    toSend[9] = 59;
                                                    toSend[10] = 13;
                                                }

                                                byte[] crcc1 = crc.BuildCRC(toSend);
                                                byte[] objedini1 = new byte[Module.Instance.InitECR.Length + crcc1.Length];

                                                Array.Copy(Module.Instance.InitECR, 0, objedini1, 0, Module.Instance.InitECR.Length);
                                                Array.Copy(crcc1, 0, objedini1, Module.Instance.InitECR.Length, crcc1.Length);
                                                EventLogger.WriteInfoToFile("Read ItemINDetailReport(" + control2 + ") -> " + Encoding.ASCII.GetString(objedini1), true);
                                                // This second exchange overwrites recieved and
                                                // lastStatus. Each failure in it breaks out of the
                                                // report loop itself, not just out of this row.
                                                if (Module.Instance.SerialPort.Write(objedini1) == Status.Success)
                                                {
                                                    ReadPortt();
                                                    if (lastStatus == Status.Success)
                                                    {
                                                        if (crc.CheckCRC(recieved))
                                                        {
                                                            // An article the register does not
                                                            // give is left out; the report goes
                                                            // on with the next item.
                                                            if (recieved[1] == 68 || recieved[1] == 69)
                                                            {
                                                                madeDetailPosition = false;
                                                            }
                                                            else
                                                            {
                                                                // The article reply is checked like an Items_Read
                                                                // reply: it needs more than eight fields and a
                                                                // non-empty third field. A reply with an empty third
                                                                // field adds nothing and the report goes on.
                                                                string allData3 = Encoding.ASCII.GetString(recieved);
                                                                string[] tmpArray1 = allData3.Split(';');
                                                                if (tmpArray1.Length > 8)
                                                                {
                                                                    if (tmpArray1[2] != "")
                                                                    {
                                                                        // Stripped the same way as the report row, so with
                                                                        // fields z, 12, Name, 9, w this gives "12;Name;9;".
                                                                        string itemFields = allData3.Remove(0, tmpArray1[0].Length + 1);
                                                                        itemFields = itemFields.Remove(itemFields.Length - tmpArray1[tmpArray1.Length - 1].Length, tmpArray1[tmpArray1.Length - 1].Length);
                                                                        byte[] secondPartCommandBytes = Encoding.ASCII.GetBytes(itemFields);
                                                                        // The report part comes first, then the article
                                                                        // part. With the two examples above, the entry is
                                                                        // "12;5;3;12;Name;9;".
                                                                        byte[] finalCommand = new byte[firstPartCommandBytes.Length + secondPartCommandBytes.Length];
                                                                        Array.Copy(firstPartCommandBytes, 0, finalCommand, 0, firstPartCommandBytes.Length);
                                                                        Array.Copy(secondPartCommandBytes, 0, finalCommand, firstPartCommandBytes.Length, secondPartCommandBytes.Length);
                                                                        response.Add(finalCommand);
                                                                        OnCommandExecuted(new CommExeEventArgs(control2, lastStatus, type));
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (lastStatus == Status.PortClosed)
                                                        {
                                                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            break;
                                                        }
                                                        else if (lastStatus == Status.NoData)
                                                        {
                                                            MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                }
                                            }
                                            // tmpArray still holds the report row, so the article
                                            // read that replaced recieved does not change the next
                                            // row number.
                                            counterr2 = (Convert.ToInt32(tmpArray[tmpArray.Length - 12]) + 1).ToString();
                                        }
                                        else
                                        {
                                            MessageBox.Show(Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Sends 10 requests, numbered 1 to 10, with three command bytes (82, 49, 48), so
                // each frame is one byte longer: 8 bytes for one digit, and 9 bytes for "10".
                case CommandType.GroupsReport:
                    for (int i = 1; i < 11; i++)
                    {
                        string counterr = i.ToString();

                        if (counterr.Length == 1)
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 49;
                            toSend[3] = 48;
                            toSend[4] = 59;
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr);
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }
                        else
                        {
                            toSend = new byte[9];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 49;
                            toSend[3] = 48;
                            toSend[4] = 59;
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr.Substring(0, 1));
                            toSend[6] = Commands.ZENNOVIKNumBytes(counterr.Substring(1, 1));
                            toSend[7] = 59;
                            toSend[8] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);

                        EventLogger.WriteInfoToFile("Read GroupReport Row(" + i + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                // Each raw reply is logged before its CRC is checked.
                                EventLogger.WriteInfoToFile("**** Serial Port Recieved (" + i + ") -> " + recieved.Length + "   " + Encoding.ASCII.GetString(recieved), true);

                                if (crc.CheckCRC(recieved))
                                {
                                    response.Add(recieved);
                                    OnCommandExecuted(new CommExeEventArgs(i, lastStatus, type));
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Sends the rows 1 to 7 for a DP500 or MP55LD model and 1 to 4 for any other,
                // because the loop runs while i is below _stop.
                case CommandType.StandReport:
                    int _stop = 0;
                    if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.MP55LD)
                    {
                        _stop = 8;
                    }
                    else
                    {
                        _stop = 5;
                    }

                    for (int i = 1; i < _stop; i++)
                    {
                        string counterr = i.ToString();

                        if (counterr.Length == 1)
                        {
                            toSend = new byte[7];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 51;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr);
                            toSend[5] = 59;
                            toSend[6] = 13;
                        }
                        else
                        {
                            toSend = new byte[8];
                            toSend[0] = 10;
                            toSend[1] = 82;
                            toSend[2] = 51;
                            toSend[3] = 59;
                            toSend[4] = Commands.ZENNOVIKNumBytes(counterr.Substring(0, 1));
                            toSend[5] = Commands.ZENNOVIKNumBytes(counterr.Substring(1, 1));
                            toSend[6] = 59;
                            toSend[7] = 13;
                        }

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);

                        EventLogger.WriteInfoToFile("Read StandReport Row(" + i + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                EventLogger.WriteInfoToFile("**** Serial Port Recieved (" + i + ") -> " + recieved.Length + "   " + Encoding.ASCII.GetString(recieved), true);

                                if (crc.CheckCRC(recieved))
                                {
                                    response.Add(recieved);
                                    OnCommandExecuted(new CommExeEventArgs(i, lastStatus, type));
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                // Sends the two rows 1 and 2 with three command bytes (82, 49, 49), so every frame
                // is 8 bytes with a single digit.
                case CommandType.OperatorRegister:
                    for (int i = 1; i < 3; i++)
                    {
                        string counterr = i.ToString();

                        toSend = new byte[8];
                        toSend[0] = 10;
                        toSend[1] = 82;
                        toSend[2] = 49;
                        toSend[3] = 49;
                        toSend[4] = 59;
                        toSend[5] = Commands.ZENNOVIKNumBytes(counterr);
                        toSend[6] = 59;
                        toSend[7] = 13;

                        byte[] crcc = crc.BuildCRC(toSend);
                        byte[] objedini = new byte[Module.Instance.InitECR.Length + crcc.Length];

                        Array.Copy(Module.Instance.InitECR, 0, objedini, 0, Module.Instance.InitECR.Length);
                        Array.Copy(crcc, 0, objedini, Module.Instance.InitECR.Length, crcc.Length);

                        EventLogger.WriteInfoToFile("Read OperatorRegister Row(" + i + ") -> " + Encoding.ASCII.GetString(objedini), true);

                        if (Module.Instance.SerialPort.Write(objedini) == Status.Success)
                        {
                            ReadPortt();
                            if (lastStatus == Status.Success)
                            {
                                EventLogger.WriteInfoToFile("**** Serial Port Recieved (" + i + ") -> " + recieved.Length + "   " + Encoding.ASCII.GetString(recieved), true);

                                if (crc.CheckCRC(recieved))
                                {
                                    response.Add(recieved);
                                    OnCommandExecuted(new CommExeEventArgs(i, lastStatus, type));
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaCRC, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            else
                            {
                                if (lastStatus == Status.NoData)
                                {
                                    MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else if (lastStatus == Status.PortClosed)
                                {
                                    MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                else
                                {
                                    MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                    }
                    // The list goes out after the loop, however it ended.
                    OnResponseListRecived(new RRListEventArgs(response, lastStatus, type));
                    DestroyWorker();

                    break;
                default:
                    DestroyWorker();
                    break;
            }
        }

        /// <summary>This function is used to send basic and single request that require 
        /// commands execute immediately after each other and response is one packet.
        /// </summary>
        private void ReadSP()
        {
            // Sends the caller's toSend unchanged, so the caller supplies the complete frame,
            // InitECR and CRC included.
            Module.Instance.SerialPort.DiscardInBuffer();
            Module.Instance.SerialPort.DiscardOutBuffer();
            portStatus = true;
            if (Module.Instance.SerialPort.Write(toSend) == Status.Success)
            {
                ReadPortt();
                if (lastStatus == Status.Success)
                {
                    // A reply that fails CheckCRC raises no event, shows no message and skips
                    // DestroyWorker; the worker just ends.
                    if (crc.CheckCRC(recieved))
                    {
                        // The raw frame is passed on through the byte-array constructor.
                        OnResponseRecived(new RREventArgs(recieved, lastStatus, type));
                        DestroyWorker();
                    }
                }
                else
                {
                    if (lastStatus == Status.PortClosed)
                    {
                        MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DestroyWorker();
                    }
                    else if (lastStatus == Status.NoData)
                    {
                        MessageBox.Show(Resources.sGreskaNoData, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DestroyWorker();
                    }
                    else
                    {
                        MessageBox.Show(Resources.sGreskaTimeout, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DestroyWorker();
                    }
                }
            }
            else
            {
                MessageBox.Show(string.Format(Resources.sGreskaPortClosed, Module.Instance.PortName), Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DestroyWorker();
            }
        }

        /// <summary>Reads data from the port
        /// </summary>
        private void ReadPortt()
        {
            // BadCRC here only means "not read yet" for the retry loop. It never reaches a caller,
            // because the end of this method turns it into NoData.
            lastStatus = Status.BadCRC;
            if (DoRead() == Status.Success)
                lastStatus = Status.Success;
            else
            {
                // Retries up to 20 times. Each retry sleeps tries·ReadLoopWaitPeriod before and
                // again after resending, and both waits are doubled for the three write types.
                // With a period of 50 ms, retry 3 sleeps 150 + 150 ms, and all 20 retries together
                // sleep 2·190·50 = 19 000 ms, or 38 000 ms for the write types.
                int tries = 0;
                while (tries < 20 && lastStatus == Status.BadCRC)
                {
                    EventLogger.WriteInfoToFile("**** PONOVNI POKUSAJ CITANJA -> " + tries + "   ", true);
                        if (type == CommandType.Items_Write || type == CommandType.Items_Write_Selected || 
                            type == CommandType.Operators_Write)
                            System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod * 2);
                        else
                            System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod);
                        // The register is asked again with Module.Instance.LastCommand, not with
                        // toSend.
                        if (Module.Instance.SerialPort.Write(Module.Instance.LastCommand) == Status.Success)
                        {
                            if (type == CommandType.Items_Write || type == CommandType.Items_Write_Selected ||
                                type == CommandType.Operators_Write)
                                System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod * 2);
                            else
                                System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod);
                            if (DoRead() == Status.Success)
                            {
                                lastStatus = Status.Success;
                                // The loop ends because lastStatus is no longer BadCRC.
                                tries = 5;
                            }
                            else
                                tries++;
                        }
                    else
                        lastStatus = Status.PortClosed;
                }
                // All retries used up without a frame.
                if (lastStatus == Status.BadCRC)
                    lastStatus = Status.NoData;
            }
        }

        /// <summary>
        /// Reads the buffered bytes into tmp and looks for one frame: an LF, later a CR, then two
        /// bytes tested against Module.Instance.CRC1 and CRC2. When both tests mark the frame,
        /// recieved gets tmp from that LF through the two bytes after the CR. It does not wait:
        /// once BytesToRead is zero it looks once more and returns NoData if no frame was closed,
        /// leaving the waiting to ReadPortt's retries.
        /// </summary>
        private Status DoRead()
        {
            int tot = 0;
            // Everything read in one call, the frame and any bytes before it, must fit in these
            // 1024 bytes.
            byte[]  tmp= new byte[1024];
            // first time found \n
            bool found = false;
            // second time found cr
            bool second = false;
            // first position of \n
            int aAll = 0;
            // first position of \r
            int dAll = 0;
            // real a
            int a = 0;
            // real d
            int d = 0;
            // The frame bounds once found: aFinal is the position just after the frame's LF, and
            // dFinal the position just after its CR.
            int aFinal = 0;
            int dFinal = 0;
            // Set after a CR, so the next byte is taken as the first CRC byte.
            bool firstCRC = false;
            bool secondTime = false;
            bool thirdTime = false;
            bool dogotOK = false;
            DateTime start = DateTime.Now;
            int prev = 0;
            // Counts LFs. Only the first two move a and prev; a later LF can still be taken as a
            // CRC byte but no longer starts a frame.
            int fention = 0;
            bool finish = false;
            bool current = true;
            bool jumped = false;

            // At most two passes: the first reads what is buffered, and a second runs only if more
            // bytes arrived in the meantime.
            while (true)
            {
                EventLogger.WriteInfoToFile("**** ToRead -> " + Module.Instance.SerialPort.BytesToRead, true);
                while (Module.Instance.SerialPort.BytesToRead > 0)
                {
                    int i = 0;
                    try
                    {
                        // tot always points at the next free slot, so a position stored as tot
                        // right after a byte is that byte's index plus one.
                        i = Module.Instance.SerialPort.ReadByte();
                        tmp[tot++] = (byte)i;
                        if ((byte)i == 62)
                            EventLogger.WriteInfoToFile(" i = 62!!!!!!!!!!!!!!!!! " + i.ToString(), true);

                        // An LF either starts a frame or, right after a CR, is one of the two CRC
                        // bytes whose value happens to be 10.
                        if (i == 10)
                        {
                            EventLogger.WriteInfoToFile(" i = 10 ONLY", true);
                            fention++;
                            if (fention < 3)
                            {
                                // a becomes the position just after this LF, and prev keeps the
                                // previous value so it can be restored if this LF turns out to be
                                // a CRC byte.
                                prev = a;
                                a = tot;

                                found = true;
                                EventLogger.WriteInfoToFile(" i = 10 and tries " + i.ToString(), true);
                                // found and second are both true only right after a CR, so this LF
                                // is handled as a CRC byte, not as a frame start.
                                if (found == true && second == true)
                                {
                                    EventLogger.WriteInfoToFile(" i = 10 and aOK and dOk", true);
                                    // First byte after the CR. A mismatch with CRC1 marks it, and
                                    // a match marks it only when the previous LF position is not
                                    // 1.
                                    if (firstCRC == true)
                                    {
                                        firstCRC = false;
                                        if (Module.Instance.CRC1 == (byte)i)
                                        {
                                            if (prev != 1)
                                            {
                                                EventLogger.WriteInfoToFile("**** PrviCRC if **** crc1->" + Module.Instance.CRC1.ToString() + " byte->" + ((byte)i).ToString() +
                                                    " d->" + d.ToString() + " a_>" + prev.ToString(), true);
                                                secondTime = true;
                                            }
                                        }
                                        else
                                        {
                                            EventLogger.WriteInfoToFile("**** PrviCRC false **** crc2->" + Module.Instance.CRC1.ToString() + " byte->" + ((byte)i).ToString(), true);
                                            secondTime = true;
                                        }
                                    }
                                    else
                                    {
                                        // Second byte after the CR. The search flags are cleared,
                                        // and the frame bounds are taken from the last LF and CR.
                                        found = false;
                                        second = false;
                                        aAll = prev;
                                        dAll = d;
                                        if (Module.Instance.CRC2 == (byte)i)
                                        {
                                            // d − prev is the span from the LF to the CR. A match
                                            // with CRC2 marks it unless that span is exactly 8,
                                            // and a mismatch always marks it.
                                            if ((d - prev) != 8)
                                            {
                                                EventLogger.WriteInfoToFile("**** DrugiCRC if **** crc2->" + Module.Instance.CRC2.ToString() + " byte->" + ((byte)i).ToString() +
                                                    " d->" + d.ToString() + " a_>" + prev.ToString(), true);
                                                thirdTime = true;
                                            }
                                        }
                                        else
                                        {
                                            EventLogger.WriteInfoToFile("**** DrugiCRC false **** crc2->" + Module.Instance.CRC2.ToString() + " byte->" + ((byte)i).ToString(), true);
                                            thirdTime = true;
                                        }
                                        // Both bytes marked: the frame is closed, and the bounds
                                        // are copied for the cut below.
                                        if (secondTime == true && thirdTime == true)
                                        {
                                            aFinal = aAll;
                                            dFinal = dAll;
                                            finish = true;
                                            secondTime = false;
                                            thirdTime = false;
                                        }
                                    }
                                    // Restores the LF position, because this LF was a CRC byte,
                                    // not a new frame start.
                                    a = prev;
                                }
                            }
                            else
                            {
                                // From the third LF on, a and prev stay where they are; the CRC
                                // tests are the same but use a.
                                EventLogger.WriteInfoToFile(" No tries no aok dok " + i.ToString(), true);
                                if (found == true && second == true)
                                {
                                    EventLogger.WriteInfoToFile(" i = 10 and aOK and dOk", true);
                                    if (firstCRC == true)
                                    {
                                        firstCRC = false;
                                        if (Module.Instance.CRC1 == (byte)i)
                                        {
                                            if (a != 1)
                                            {
                                                EventLogger.WriteInfoToFile("**** PrviCRC if **** crc1->" + Module.Instance.CRC1.ToString() + " byte->" + ((byte)i).ToString() +
                                                " d->" + d.ToString() + " a_>" + a.ToString(), true);
                                                secondTime = true;
                                            }
                                        }
                                        else
                                        {
                                            EventLogger.WriteInfoToFile("**** PrviCRC false **** crc2->" + Module.Instance.CRC1.ToString() + " byte->" + ((byte)i).ToString(), true);
                                            secondTime = true;
                                        }
                                    }
                                    else
                                    {
                                        found = false;
                                        second = false;
                                        aAll = a;
                                        dAll = d;
                                        if (Module.Instance.CRC2 == (byte)i)
                                        {
                                            if ((d - a) != 8)
                                            {
                                                EventLogger.WriteInfoToFile("**** DrugiCRC if **** crc2->" + Module.Instance.CRC2.ToString() + " byte->" + ((byte)i).ToString() +
                                                        " d->" + d.ToString() + " a_>" + a.ToString(), true);
                                                thirdTime = true;
                                            }
                                        }
                                        else
                                        {
                                            EventLogger.WriteInfoToFile("**** DrugiCRC false **** crc2->" + Module.Instance.CRC2.ToString() + " byte->" + ((byte)i).ToString(), true);
                                            thirdTime = true;
                                        }
                                        if (secondTime == true && thirdTime == true)
                                        {
                                            aFinal = aAll;
                                            dFinal = dAll;
                                            finish = true;
                                            secondTime = false;
                                            thirdTime = false;
                                        }
                                    }
                                }
                            }
                        }
                        else if (i == 13 && found != false && second != true)
                        {
                            // A CR counts only after an LF and before any CR of the current frame.
                            // d becomes the position just after it.
                            d = tot;

                            second = true;
                            firstCRC = true;
                            dogotOK = true;
                            EventLogger.WriteInfoToFile(" i = 13 founded", true);
                        }
                        else
                        {
                            // Any other byte matters only as one of the two bytes after a CR;
                            // otherwise it is just stored in tmp.
                            if (found == true && second == true)
                            {
                                EventLogger.WriteInfoToFile(" i != 10 and aOK and dOk " + i.ToString(), true);

                                if (firstCRC == true)
                                {
                                    EventLogger.WriteInfoToFile(" prosao fst " + a.ToString(), true);
                                    firstCRC = false;

                                    if (Module.Instance.CRC1 == (byte)i)
                                    {
                                        // A CRC1 match marks the byte when the LF is not at the
                                        // very start or the LF-to-CR span is above 8, and a
                                        // mismatch always marks it.
                                        if (a != 1 || (d - a) > 8)
                                        {
                                            EventLogger.WriteInfoToFile("**** PrviCRC if **** crc1->" + Module.Instance.CRC1.ToString() + " byte->"+((byte)i).ToString() +
                                                " d->" + d.ToString() + " a_>" + a.ToString(), true);
                                            secondTime = true;
                                        }
                                    }
                                    else
                                    {
                                        EventLogger.WriteInfoToFile("**** PrviCRC false **** crc2->" + Module.Instance.CRC1.ToString() + " byte->"+((byte)i).ToString(), true);
                                        secondTime = true;
                                    }
                                }
                                else
                                {
                                    // The search flags are cleared here too. If the two marks are
                                    // not both set, the next LF starts a new search, so a later
                                    // frame in the same buffer can still close.
                                    found = false;
                                    second = false;
                                    aAll = a;
                                    dAll = d;
                                    
                                    if (Module.Instance.CRC2 == (byte)i)
                                    {
                                        if ((d - a) != 8)
                                        {
                                            EventLogger.WriteInfoToFile("**** DrugiCRC if **** crc2->" + Module.Instance.CRC2.ToString() + " byte->"+((byte)i).ToString() +
                                                " d->" + d.ToString() + " a_>" + a.ToString(), true);
                                            thirdTime = true;
                                        }
                                    }
                                    else
                                    {
                                        EventLogger.WriteInfoToFile("**** DrugiCRC false **** crc2->" + Module.Instance.CRC2.ToString()+" byte->"+ ((byte)i).ToString() 
                                            + " d->" + d.ToString() + " a_>" + a.ToString() + secondTime.ToString(), true);
                                        thirdTime = true;
                                    }
                                    if (secondTime == true && thirdTime == true)
                                    {
                                        aFinal = aAll;
                                        dFinal = dAll;
                                        finish = true;
                                        secondTime = false;
                                        thirdTime = false;
                                        dogotOK = false;
                                    }
                                }
                            }
                        }
                        EventLogger.WriteInfoToFile("**** Recieved Do Sada ->   ToRead->" + Module.Instance.SerialPort.BytesToRead + " init->" + current + " found->" + finish +
                            " fst->" + firstCRC + " aok->" + found.ToString() + " dok_>" + second.ToString() + " a->" + a.ToString() + " d_>" + d.ToString() + "   oaFin->" + aFinal.ToString()
                            + " odFin->" + dFinal.ToString() + "  prviCRC->" + secondTime.ToString() + "  DrugiCRC->" + thirdTime.ToString() +"  "+ Encoding.ASCII.GetString(tmp), true);

                    }
                    catch (TimeoutException)
                    {
                        // A read timeout ends this call at once, and ReadPortt treats it like any
                        // other failed read.
                        return Status.Timeout;
                    }
                }
                // A frame has closed, so it is cut out and acknowledged.
                if (tot > 0 && finish == true)
                {

                    EventLogger.WriteInfoToFile("**** Serial Port Recieved (oaFin,odFin)-> (" + aFinal + "," + dFinal + ")" + Encoding.ASCII.GetString(tmp), true);
                    // Length is dFinal − aFinal + 3, from the LF through the two bytes after the
                    // CR. For example, an LF at index 0 gives aFinal 1, a CR at index 6 gives
                    // dFinal 7, and 7 − 1 + 3 = 9 bytes cover indices 0 to 8.
                    recieved = new byte[(dFinal - aFinal) + 3];
                    Array.Copy(tmp, aFinal - 1, recieved, 0, dFinal - aFinal + 3);
                    // The frame is acknowledged with ACK and three DC3 bytes before anything else
                    // is read.
                    Module.Instance.SerialPort.Write(new byte[] { (byte)Enums.ASCII_CHARACTERS.ACK, (byte)Enums.ASCII_CHARACTERS.DC3, (byte)Enums.ASCII_CHARACTERS.DC3, (byte)Enums.ASCII_CHARACTERS.DC3 });
                    // Bytes still pending after the frame are dropped, so they cannot open the
                    // next read.
                    if (Module.Instance.SerialPort.BytesToRead > 0)
                    {
                        Module.Instance.SerialPort.DiscardOutBuffer();
                        Module.Instance.SerialPort.DiscardInBuffer();
                    }
                    return Status.Success;
                }
                EventLogger.WriteInfoToFile("**** TTTPort Recieved -> " + tot + " found->" + finish +
                    " str_>" + Encoding.ASCII.GetString(tmp) + " str.Len->" + tmp.Length, true);
                // Stops when this was already the second pass or no more bytes are waiting.
                if (jumped || Module.Instance.SerialPort.BytesToRead <= 0)
                {
                    break;
                }
                EventLogger.WriteInfoToFile("**** TTTPort Recieved JUMP -> " + tot + "   str-> " + Encoding.ASCII.GetString(tmp), true);
                jumped = true;
            }
            // No frame closed in the bytes that were buffered.
            return Status.NoData;
        }

        /// <summary>
        /// The same retry scheme as ReadPortt, resending Module.Instance.LastCommand with the same
        /// waits, but reading through ReadSPData instead of DoRead.
        /// </summary>
        private void ReadPortNewECR()
        {
            lastStatus = Status.BadCRC;
            if (ReadSPData() == Status.Success)
                lastStatus = Status.Success;
            else
            {
                int tries = 0;
                while (tries < 20 && lastStatus == Status.BadCRC)
                {
                    EventLogger.WriteInfoToFile("**** PONOVNI POKUSAJ CITANJA -> " + tries + "   ", true);
                    if (type == CommandType.Items_Write || type == CommandType.Items_Write_Selected ||
                        type == CommandType.Operators_Write)
                        System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod * 2);
                    else
                        System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod);
                    if (Module.Instance.SerialPort.Write(Module.Instance.LastCommand) == Status.Success)
                    {
                        if (type == CommandType.Items_Write || type == CommandType.Items_Write_Selected ||
                            type == CommandType.Operators_Write)
                            System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod * 2);
                        else
                            System.Threading.Thread.Sleep(tries * Module.Instance.ReadLoopWaitPeriod);
                        if (ReadSPData() == Status.Success)
                        {
                            lastStatus = Status.Success;
                            tries = 5;
                        }
                        else
                            tries++;
                    }
                    else
                        lastStatus = Status.PortClosed;
                }
                if (lastStatus == Status.BadCRC)
                    lastStatus = Status.NoData;
            }
        }

        private Status ReadSPData()
        {
            return Status.ACK;
        }
    }
}
