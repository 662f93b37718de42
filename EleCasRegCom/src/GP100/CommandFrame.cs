/*
 * Receives one framed message over the serial port held by Module.Instance. ReceiveCommand polls
 * GetData, appends each chunk to ResponseBytes and, after every chunk, asks CommandCompleted
 * whether a whole frame is present. When one is, the frame is copied into _command, which
 * GetReceivedBytes and GetReceivedString expose. Waiting is bounded by a poll counter and a
 * stopwatch. SendGP100ConfirmationMessage writes a single ACK byte back on the same port, and
 * progress and errors are written through EventLogger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace EleCasRegCom.GP100
{
    public class CommandFrame
    {


        #region ENums

        #endregion

        #region Variables

        /// <summary>
        /// Set during parsing: Regular for frames starting with 0x02, LongCommand for 0x01.
        /// </summary>
        private CommandType Type { get; set; }

        /// <summary>
        /// Number of consecutive empty polls allowed in one pass of ReceiveCommand; restored
        /// whenever bytes arrive.
        /// </summary>
        private int _attempts = 400;
        private byte[] _command;
        /// <summary>
        /// Every byte received so far, grown chunk by chunk; CommandCompleted rescans it from the
        /// start on each call.
        /// </summary>
        private byte[] _responseBytes = new byte[] { };

        private byte[] ResponseBytes
        {
            get { return _responseBytes; }
            set { _responseBytes = value; }
        }

        private int Counter { get; set; }

        public bool CommandFound { get; set; }

        /// <summary>
        /// Measures total waiting across passes; a pass that ends without a frame is repeated while
        /// it reads under 500 ms.
        /// </summary>
        Stopwatch _stopWatch;
        private bool _stopwatchTriggered;

        #endregion

        #region Public Methods

        public CommandFrame()
        {
            CommandFound = false;
            _command = new byte[] { };

            _stopWatch = new Stopwatch();
            _stopwatchTriggered = false;
        }

        /// <summary>
        /// Each outer pass allows up to _attempts polls, restarting the count on every non-empty
        /// read. A completed frame stops the stopwatch and ends the method; otherwise another pass
        /// runs while ElapsedMilliseconds is below 500. The method returns normally even without a
        /// frame, and GetReceivedBytes then still returns the empty or previous frame.
        /// </summary>
        public void ReceiveCommand()
        {
            bool next = true;

            while (next)
            {

                next = false;

                bool ackreceived = false;

                Counter = _attempts;

                // _stopwatchTriggered stays false within this class, so Start runs at the top of
                // every pass; this is also what restarts the stopwatch after a Reset.
                if (!_stopwatchTriggered)
                {
                    EventLogger.WriteInfoToFile("**** Stopwatch started at -> " + DateTime.Now.ToString(), true);
                    _stopWatch.Start();
                }

                while (Counter > 0)
                {

                    byte[] receivedBytes = GetData();
                    if (receivedBytes.Length > 0)
                    {
                        Counter = _attempts;
                        // Grows the buffer by copying the old bytes and then the new chunk behind
                        // them, e.g. 3 buffered bytes plus 2 received give a 5-byte buffer in
                        // arrival order.
                        byte[] bufferedBytes = new byte[ResponseBytes.Length];
                        Array.Copy(ResponseBytes, 0, bufferedBytes, 0, ResponseBytes.Length);
                        ResponseBytes = new byte[bufferedBytes.Length + receivedBytes.Length];
                        Array.Copy(bufferedBytes, 0, ResponseBytes, 0, bufferedBytes.Length);
                        Array.Copy(receivedBytes, 0, ResponseBytes, bufferedBytes.Length, receivedBytes.Length);

                        if (CommandCompleted())
                        {
                            ackreceived = true;
                            break;
                        }

                        else if (receivedBytes.Length == 1 && receivedBytes[0] == 0x08)
                        {
                            // A chunk that is exactly one 0x08 byte restarts the time budget;
                            // Reset zeroes and stops the stopwatch until the next pass starts it.
                            EventLogger.WriteInfoToFile("**** Stopwatch RESTARTED at -> " + DateTime.Now.ToString(), true);
                            _stopWatch.Reset();
                        }
                    }
                    // Counted down on every poll, so a pass ends after _attempts polls with no
                    // data in between.
                    Counter--;
                }

                if (ackreceived)
                {
                    _stopWatch.Stop();

                    EventLogger.WriteInfoToFile("**** Stopwatch 2 exit -> " + _stopWatch.ElapsedMilliseconds.ToString(), true);

                }
                else
                {
                    if (_stopWatch.ElapsedMilliseconds < 500)
                    {
                        EventLogger.WriteInfoToFile("**** Loop again -> " + _stopWatch.ElapsedMilliseconds.ToString(), true);
                        next = true;
                    }

                    else
                    {
                        _stopWatch.Stop();
                        EventLogger.WriteInfoToFile("**** Stopwatch 2 exit -> " + _stopWatch.ElapsedMilliseconds.ToString(), true);
                    }

                }
            }
        }

        public byte[] GetReceivedBytes()
        {
            return _command;
        }

        public string GetReceivedString()
        {
            return Encoding.ASCII.GetString(_command);
        }

        /// <summary>
        /// Walks the buffer as a state machine: bytes before a 0x01 or 0x02 start byte are skipped,
        /// the byte after a 0x02 start is the body length, further bytes are counted, and once the
        /// count reaches the length the next two bytes are taken as checksum bytes. Example: 02 03
        /// 41 42 43 X Y completes at Y, and _command becomes all seven bytes, start, length and
        /// both checksum bytes included.
        /// </summary>
        private bool CommandCompleted()
        {
            int phase = 0x00;
            byte[] command = null;
            int commandLenght = 0;
            int commandCounter = 0;
            bool commandLenghtFound = false;
            bool count = false;
            byte checksum1 = 0x00;
            byte checksum2 = 0x00;
            bool checkSum1Defined = false;
            bool completed = false;
            List<byte> totalCommandBytes = new List<byte>();

            foreach (byte b in ResponseBytes)
            {
                if (phase == 0x00)
                {
                    if (0x01 == b ||
                        0x02 == b
                        )
                    {
                        // phase keeps the start byte, which decides how the next byte is read.
                        phase = b;
                        totalCommandBytes.Add(b);
                    }


                }

                else
                {
                    if (!commandLenghtFound)
                    {
                        if (phase == 0x02)
                        {
                            Type = CommandType.Regular;
                            command = new byte[] { b };
                            commandLenght = b;
                            commandLenghtFound = true;
                        }
                        else
                        {
                            // For a 0x01 start, the next byte is kept in the frame but is not
                            // recorded as a length.
                            Type = CommandType.LongCommand;
                            command = new byte[] { 0x00, 0x00 };
                            commandLenghtFound = true;
                        }

                        totalCommandBytes.Add(b);
                    }

                    else
                    {
                        commandCounter++;
                        totalCommandBytes.Add(b);

                        // count is tested before the length comparison below, so the byte that
                        // reaches the length is body, and checksum capture starts with the byte
                        // after it.
                        if (count)
                        {
                            if (checksum1 == 0x00 && checksum2 == 0x00 && !checkSum1Defined)
                            {
                                checksum1 = b;
                                checkSum1Defined = true;
                            }

                            else
                            {
                                checksum2 = b;
                                completed = true;
                                break;
                            }

                        }


                        if (commandLenght == commandCounter)
                        {
                            count = true;
                        }


                    }
                }
            }

            if (completed)
            {
                // Copies the collected frame out; buffer bytes after the second checksum byte are
                // not included.
                _command = new byte[totalCommandBytes.Count];

                for (int i = 0; i < totalCommandBytes.Count; i++)
                {
                    _command[i] = totalCommandBytes.ElementAt(i);

                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Drains what the port reports as available, at most 1024 bytes per call, and returns
        /// exactly the bytes read or an empty array.
        /// </summary>
        private byte[] GetData()
        {
            int counter = 0;
            byte[] response = new byte[1024];

            try
            {
                EventLogger.WriteInfoToFile("**** EnteringWhile -> " + Module.Instance.SerialPort.BytesToRead.ToString(), true);

                while (Module.Instance.SerialPort.BytesToRead > 0)
                {
                    try
                    {
                        int result = Module.Instance.SerialPort.ReadByte();
                        response[counter] = (byte)result;
                        counter++;

                        EventLogger.WriteInfoToFile("**** ByteReaded -> " + result.ToString(), true);

                        if (counter >= response.Length)
                        {
                            break;
                        }
                    }
                    catch (TimeoutException exx)
                    {
                        // A timeout on a single byte is logged and the loop goes on while
                        // BytesToRead stays positive.
                        EventLogger.WriteInfoToFile("**** Timeout -> " + exx.Message, true);
                    }

                }

                if (counter > 0)
                {
                    EventLogger.WriteInfoToFile("**** Bytes Founded -> " + counter.ToString(), true);

                    byte[] returnResponse = new byte[counter];
                    Array.Copy(response, 0, returnResponse, 0, counter);
                    return returnResponse;
                }

            }
            catch (TimeoutException exx)
            {
                EventLogger.WriteInfoToFile("**** ERROR in ReadECRData -> " + exx.Message, true);
            }

            catch (Exception)
            {
                // Any other failure is reported to Module.Instance as the port closing during a
                // read, and an empty array is returned.
                Module.Instance.OnPortClosed("Read");
            }

            return new byte[] { };
        }

        /// <summary>
        /// Static, so it needs no received frame; writes the single ACK byte only while the port is
        /// open and logs errors instead of throwing.
        /// </summary>
        public static void SendGP100ConfirmationMessage()
        {
            try
            {
                if (Module.Instance.SerialPort.IsOpen)
                {
                    byte[] ackCommand = new byte[] { (byte)Enums.ASCII_CHARACTERS.ACK };
                    EventLogger.WriteInfoToFile("**** SENDING RESPONSE", true);
                    Module.Instance.SerialPort.Write(ackCommand);
                }
            }
            catch (Exception x)
            {
                EventLogger.WriteInfoToFile("**** Error while sending response -> " + x.Message, true);
            }
        }

        #endregion
    }
}
