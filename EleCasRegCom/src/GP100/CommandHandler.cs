/*
 * Handles the serial exchange with the GP100 device through the shared Module.Instance port,
 * reading replies, telling when a frame is complete and checking a reply against the expected OK
 * bytes or its CRC. Replies arrive by two paths: a CommandFrame-based one used by InitECR and
 * SendDataAndReadResponseGP100, and a polling one in ReadECRData that gathers bytes through
 * ReadData until the port goes quiet. The CommandFrame path sends
 * CommandFrame.SendGP100ConfirmationMessage after every reply whatever its content, while
 * ReadECRData sends it only when the CRC passes. The direct reads here, in InitializeECR and
 * ReadData, take only bytes already in the port's receive buffer and never wait for more.
 */
using System;
using System.Text;
using System.IO.Ports;

namespace EleCasRegCom.GP100
{
    public class CommandHandler
    {
        // provera preduslova pre pustanja
        // da li je ECR upaljen i da li mu je COM port u ispravnom stanju
        public static bool InitializeECR()
        {
            // Discards incoming bytes until the first 1 or 2, then keeps that byte and every one
            // after it, and reports whether the kept bytes equal CommandBytes.RESPONSE_OK; with
            // nothing buffered, or no 1 or 2 seen, the kept array is empty.
            bool shouldCountBytes = true;
            int readedByteCounter = 0;

            // bafer za citanje
            byte[] readBuffer = new byte[1024];

            int startByte = 0;

            // citanje dok ih nije svih procitao.
            while (Module.Instance.SerialPort.BytesToRead > 0)
            {
                // The loop ends as soon as BytesToRead reaches 0, so bytes arriving after that are
                // left for a later read.
                try
                {
                    int readedByte = Module.Instance.SerialPort.ReadByte();

                    if (shouldCountBytes)
                    {
                        // Once a start byte is found the flag stays off, so a later 1 or 2 is
                        // stored as data rather than restarting the reply.
                        if (readedByte == 1 || readedByte == 2)
                        {
                            startByte = readedByte;
                            readedByteCounter = 0;
                            readBuffer[readedByteCounter++] = (byte)readedByte;
                            shouldCountBytes = false;
                        }
                    }
                    else
                    {
                        // The buffer holds 1024 bytes; a full one ends the read, as such a reply
                        // cannot be RESPONSE_OK.
                        readBuffer[readedByteCounter++] = (byte)readedByte;
                        if (readedByteCounter == readBuffer.Length)
                            break;
                    }
                }
                catch (TimeoutException exception)
                {
                    // A timeout is logged and reading goes on with the next buffered byte.
                    EventLogger.WriteInfoToFile("**** Timeout -> " + exception.Message, true);
                }
            }
            // The copy trims the buffer to the bytes actually stored, so unused trailing zeros are
            // not part of the compared array.
            byte[] readedBufferForSend = new byte[readedByteCounter];
            Array.Copy(readBuffer, 0, readedBufferForSend, 0, readedByteCounter);
            return Module.Instance.ByteArraysEqual(readedBufferForSend, CommandBytes.RESPONSE_OK);
        }
        // provera konekcije na ECR
        public static bool InitECR()
        {
            // Takes one reply through CommandFrame, confirms it to the device before checking it,
            // and reports whether it equals RESPONSE_OK; the confirmation goes out even when it
            // does not.
            CommandFrame frame = new CommandFrame();
            frame.ReceiveCommand();
            byte[] readedBytes = frame.GetReceivedBytes();

            CommandFrame.SendGP100ConfirmationMessage();

            return Module.Instance.ByteArraysEqual(readedBytes, CommandBytes.RESPONSE_OK);
        }
        /// <summary>
        /// Checks that the array holds a complete frame and returns the array itself, including any
        /// bytes before the start byte, or an empty array if the frame ends early; the values of
        /// the two CRC bytes are not checked here.
        /// </summary>
        public static byte[] GetCommandFromArray(byte[] parsingArray)
        {
            int startByte = 0;
            byte[] receivedLength = null;
            int bytesCheck = 0;
            bool lengthRead = false;
            bool crcitcalc = false;
            byte crc1 = 0;
            byte crc2 = 0;
            bool foundFirst = false;
            bool foundSecond = false;
            
            foreach (byte b in parsingArray)
            {
                if (startByte == 0)
                {
                    if (1 == b || 2 == b)
                    {
                        startByte = b;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    if (!lengthRead)
                    {
                        // With start byte 2 the next byte counts the data bytes before the CRC:
                        // for 2,3,a,b,c,k1,k2 the count falls to 0 at c, then k1 and k2 are taken
                        // as CRC and the scan stops, ignoring any later bytes.
                        if (startByte == 2)
                        {
                            receivedLength =
                                new byte[] { b };
                            bytesCheck = b;                            
                        }
                        else
                        {
                            receivedLength = new byte[2];
                        }

                        lengthRead = true;
                        continue;
                    }

                    bytesCheck--;

                    if (crcitcalc)
                    {
                        // foundFirst, not the zero test, separates the two CRC bytes, so a first
                        // CRC byte of 0 is still followed by reading the second.
                        if (crc1 == 0 && crc2 == 0 && !foundFirst)
                        {
                            crc1 = b;
                            foundFirst = true;
                            continue;
                        }
                        else
                        {
                            crc2 = b;
                            foundSecond = true;
                            break;
                        }

                    }

                    if (bytesCheck == 0)
                    {
                        crcitcalc = true;
                    }
                }
            }

            if (foundSecond)
            {
                return parsingArray;
            }

            return new byte[] { };
        }
        public static byte[] ReadECRData()
        {
            // Polls ReadData until that many polls in a row return nothing, joining every
            // non-empty read in order; there is no pause between polls, so the quiet window lasts
            // only as long as 30 calls take.
            int readLoopMaxIterations = 30;
            int pollsLeft = readLoopMaxIterations;

            byte[] fullData = new byte[0];
            
            while (pollsLeft > 0)
            {
                byte[] data = ReadData();

                if (data.Length > 0)
                {
                    // The reset is followed by the decrement below, so after the last data 29 more
                    // empty polls end the loop; with no data at all it ends after 30.
                    pollsLeft = readLoopMaxIterations;
                    byte[] previousData = new byte[fullData.Length];
                    Array.Copy(fullData, 0, previousData, 0, fullData.Length);
                    fullData = new byte[previousData.Length + data.Length];
                    Array.Copy(previousData, 0, fullData, 0, previousData.Length);
                    Array.Copy(data, 0, fullData, previousData.Length, data.Length);
                }

                pollsLeft--;
            }

            EventLogger.WriteInfoToFile("**** READED DATA -> " + Encoding.ASCII.GetString(fullData), true);
            EventLogger.WriteInfoToFile("**** READED DATA CODED -> " + Module.Instance.ByteArrayToString(fullData), true);

            // Only a frame that passes the CRC check is confirmed to the device; on failure
            // nothing is sent and an empty array, not null, is returned.
            if (CRCalculator.CheckGp100CRC(fullData))
            {
                EventLogger.WriteInfoToFile("**** CRC OK", true);

                CommandFrame.SendGP100ConfirmationMessage();
                return fullData;
            }
            else
            {
                EventLogger.WriteInfoToFile("**** BAD CRC -> " + Encoding.ASCII.GetString(fullData), true);
                return new byte[] { };
            }

        }

        /// <summary>
        /// Returns the bytes buffered right now, up to 1024 per call, as an exact-length array; an
        /// empty port gives an empty array at once.
        /// </summary>
        private static byte[] ReadData()
        {
            int realCounterOfBytes = 0;
            byte[] readBuffer = new byte[1024];

            try
            {
                EventLogger.WriteInfoToFile("**** EnteringWhile -> " + Module.Instance.SerialPort.BytesToRead.ToString(), true);
                while (Module.Instance.SerialPort.BytesToRead > 0)
                {
                    try
                    {
                        int readedByte = Module.Instance.SerialPort.ReadByte();
                        readBuffer[realCounterOfBytes++] = (byte)readedByte;
                        EventLogger.WriteInfoToFile("**** ByteReaded -> " + readedByte.ToString(), true);

                        // A full buffer ends this read; the rest stays in the port buffer for
                        // the next call.
                        if (realCounterOfBytes == readBuffer.Length)
                        {
                            break;
                        }
                    }
                    catch (TimeoutException exception)
                    {
                        // A timeout on one byte is logged and the loop tries again while bytes
                        // remain.
                        EventLogger.WriteInfoToFile("**** Timeout -> " + exception.Message, true);
                    }
                }

                byte[] readedBufferForSend = new byte[realCounterOfBytes];
                Array.Copy(readBuffer, 0, readedBufferForSend, 0, realCounterOfBytes);
                return readedBufferForSend;
            }
            catch (TimeoutException exception)
            {
                EventLogger.WriteInfoToFile("**** ERROR in ReadECRData -> " + exception.Message, true);
            }
            
            return new byte[] {};
        }

        /// <summary>
        /// Returns the received frame, or null if the write does not succeed or the frame fails
        /// the CRC check. The confirmation is sent before the CRC is checked, as after every
        /// reply.
        /// </summary>
        public static byte[] SendDataAndReadResponseGP100(byte[] bytes)
        {
            EventLogger.WriteInfoToFile("**** SENDING DATA -> " + Encoding.ASCII.GetString(bytes), true);
            EventLogger.WriteInfoToFile("**** SENDING DATA CODED -> " + Module.Instance.ByteArrayToString(bytes), true);

            byte[] parseData = null;

            // When the write does not return Success, nothing is read or confirmed.
            if (Module.Instance.SerialPort.Write(bytes) == Status.Success)
            {
                CommandFrame frame = new CommandFrame();
                frame.ReceiveCommand();
                parseData = frame.GetReceivedBytes();
                var parsedStr = frame.GetReceivedString();

                CommandFrame.SendGP100ConfirmationMessage();
                // Unlike ReadECRData, a bad CRC here yields null rather than an empty array, so
                // callers of both must handle each form.
                var crcOk = CRCalculator.CheckGp100CRC(parseData);
                if (!crcOk)
                    parseData = null;
            }

            return parseData;
        }
    }
}
