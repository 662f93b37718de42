/*
 * Drives the GP100 binary protocol against a simulated register. RegisterPort opens the port and
 * sets up Module.Instance as the program does. Reads started with SendReadNewSP end either in
 * ResponseListRecived or ResponseRecived, or in a message box that MessageBoxes answers and
 * records. ReadList turns that into a return value. Each test disposes its register, which closes
 * the shared port, and the next RegisterPort.Open sets Module.Instance up again, while the
 * Communication object is kept across tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using EleCasRegCom.GP100;
using Shared;
using Xunit;

namespace EleCasRegCom.Tests
{
    /// <summary>
    /// GP100's binary protocol against the simulated register (stubs/), through the library as the
    /// program uses it.
    /// </summary>
    public class Gp100Tests
    {
        /// <summary>The library's resource string.</summary>
        private static string Resource(string name)
        {
            // Resources is non-public, hence the reflection with NonPublic.
            return (string)typeof(Communication).Assembly.GetType("EleCasRegCom.Properties.Resources")
                .GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        /// <summary>A list read (Department_Read, Operators_Read) with its list event; null when a
        /// message box came instead.</summary>
        private static List<string> ReadList(byte[] command, CommandType type)
        {
            RRListEventArgs result = null;
            // The handler only stores the event, because the worker raises it on its own thread.
            ResponseListRecievedHandler handler = (sender, e) => result = e;
            Communication communication = Module.Instance.CommunicationObject;
            communication.ResponseListRecived += handler;
            // Cleared before sending, so only boxes from this read count.
            MessageBoxes.Clear();
            try
            {
                Assert.Equal(Status.Success, communication.SendReadNewSP(command, type));
                // Succeeds when either the list event or a box arrives.
                Assert.True(Wait.Until(() => result != null || MessageBoxes.Shown.Length > 0));
                // After a box, gives the list event a further short wait in case both come. This
                // wait's result is not asserted.
                Wait.Until(() => result != null, 300);
            }
            finally
            {
                // Unsubscribed in finally so that a failed assertion does not leave the handler on
                // the shared Communication object.
                communication.ResponseListRecived -= handler;
            }
            if (result == null)
                return null;
            Assert.Equal(type, result.CommandType);
            Assert.Equal(Status.Success, result.CommandStatus);
            return result.RecievedStrings;
        }

        [Fact]
        public void ConnectsAndReadsIbfmAndPib()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            {
                RegisterPort.Open(register);
                // Written raw before InitECR, in the same order as RegisterPort.Connect.
                Assert.Equal(Status.Success, Module.Instance.SerialPort.Write(CommandBytes.TEST_CONNECTION));
                Assert.True(CommandHandler.InitECR());
                byte[] reply = CommandHandler.SendDataAndReadResponseGP100(CommandBytes.FISCAL_MEMORY_STATUS);
                // Over 43 bytes, so offsets 20..27 and 28..43 are inside the reply.
                Assert.True(reply.Length > 43);
                byte[] ibfm = new byte[8];
                // Bytes 20..27 hold the IBFM in the GP100 character code, which EncodeGp100Bytes
                // turns into text.
                System.Array.Copy(reply, 20, ibfm, 0, 8);
                Assert.Equal("AB123456", HARCodeTable.EncodeGp100Bytes(ibfm).Trim());
                // Bytes 28..43 are an ASCII field whose first nine characters are the PIB.
                Assert.Equal("101234567", Encoding.ASCII.GetString(reply, 28, 16).Trim().Substring(0, 9));

                // Five replies waiting, more than ReadData's 1024-byte buffer: read to the end
                // (they are not one frame, so the check refuses them).
                Module.Instance.SerialPort.Write(Enumerable.Repeat(CommandBytes.READ_DEPARTMENTS, 5).SelectMany(b => b).ToArray());
                // Gives all five replies time to arrive before the read.
                Thread.Sleep(500);
                // The read returns nothing, yet it drains the port, as the next line checks.
                Assert.Empty(CommandHandler.ReadECRData());
                Assert.Equal(0, Module.Instance.SerialPort.BytesToRead);
            }
        }

        [Fact]
        public void ReadsTheEightDepartments()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            {
                RegisterPort.OpenConnected(register);
                List<string> departments = ReadList(CommandBytes.READ_DEPARTMENTS, CommandType.Department_Read);
                Assert.Equal(8, departments.Count);
                // Each entry is "name;number" text.
                Assert.Equal("HRANA;1000", departments[0]);
                Assert.Equal("OSTALO;8000", departments[7]);
            }
        }

        /// <summary>The synchronous send: refused while a worker talks to the register; it writes
        /// the cashiers.</summary>
        [Fact]
        public void SynchronousSend()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            {
                RegisterPort.OpenConnected(register);
                Communication communication = Module.Instance.CommunicationObject;
                // Cloned so that the shared TIME_READ array is left intact.
                byte[] unanswered = (byte[])CommandBytes.TIME_READ.Clone();
                unanswered[unanswered.Length - 1] ^= 1;   // the register leaves a wrong check unanswered
                // Success here only means the worker started, and it keeps waiting for the answer
                // that never comes.
                Assert.Equal(Status.Success, communication.SendReadNewSP(unanswered, CommandType.TimeRead));
                // The third argument asks for a synchronous send, which is refused with ECRBusy
                // while that worker runs.
                Assert.Equal(Status.ECRBusy, communication.SendReadNewSP(CommandBytes.TIME_READ, CommandType.TimeRead, true));
                // The worker thread is taken from the private tWorker field so the test can join
                // it.
                Thread worker = (Thread)typeof(Communication).GetField("tWorker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(communication);
                MessageBoxes.Clear();
                communication.DestroyWorker(true);   // the user's cancel shows no error
                // Proves that DestroyWorker really ends the thread.
                Assert.True(worker.Join(5000));
                Assert.Empty(MessageBoxes.Shown);

                Module.Instance.CustomList.Clear();
                // Operators_Write sends the entries of CustomList.
                Module.Instance.CustomList.Add("ANA;7;2");
                Assert.Equal(Status.Success, communication.SendReadNewSP(new byte[] { 10 }, CommandType.Operators_Write, true));
                // Reading the cashiers back confirms that the synchronous write reached the
                // register.
                Assert.Equal("ANA;7;2", ReadList(CommandBytes.READ_CASHIERS, CommandType.Operators_Read)[0]);
            }
        }

        /// <summary>A reply too short for its command (a bare status frame) is told as an unknown
        /// reply, in the list and the single-frame routines.</summary>
        [Theory]
        [InlineData("24", CommandType.Department_Read)]
        [InlineData("01", CommandType.TimeRead)]
        public void AShortReplyIsToldAsUnknown(string command, CommandType type)
        {
            // The simulator answers the given command with a bare status frame.
            using (SimulatedRegister register = new SimulatedRegister("GP100", "--short-reply", command))
            {
                RegisterPort.OpenConnected(register);
                MessageBoxes.Clear();
                // Sends the command that matches the type under test.
                Assert.Equal(Status.Success, Module.Instance.CommunicationObject.SendReadNewSP(type == CommandType.TimeRead ? CommandBytes.TIME_READ : CommandBytes.READ_DEPARTMENTS, type));
                // This wait is not asserted, because the next line checks that exactly one box
                // came.
                Wait.Until(() => MessageBoxes.Shown.Length > 0, 3000);
                Assert.Equal(new[] { Resource("sGreskaProcitaniString") }, MessageBoxes.Shown);
            }
        }

        /// <summary>A PIB shorter than nine characters is reported whole.</summary>
        [Fact]
        public void FiscalMemoryStatusWithAShortPib()
        {
            // The simulator reports a four-character PIB.
            using (SimulatedRegister register = new SimulatedRegister("GP100", "--pib", "1234"))
            {
                RegisterPort.OpenConnected(register);
                RREventArgs result = null;
                ResponseRecievedHandler handler = (sender, e) => result = e;
                Module.Instance.CommunicationObject.ResponseRecived += handler;
                // Sent synchronously, so the event has already fired when the call returns and the
                // handler can be removed straight after.
                Module.Instance.CommunicationObject.SendReadNewSP(CommandBytes.FISCAL_MEMORY_STATUS, CommandType.FiscalMemoryStatus, true);
                Module.Instance.CommunicationObject.ResponseRecived -= handler;
                Assert.NotNull(result);
                // The reply ends with the IBFM and then the PIB, separated by ';', and the PIB is
                // neither padded nor cut to nine characters.
                Assert.EndsWith(";AB123456;1234", result.RecievedString);
            }
        }

        /// <summary>A line-protocol command left unanswered earlier on the same Communication object
        /// (the program keeps one across reconnects) does not make the GP100 reads report failure.</summary>
        [Fact]
        public void ReadsAfterAnUnansweredLineProtocolCommand()
        {
            // A line-protocol register comes first, then a GP100 one on the same Communication
            // object, because RegisterPort.Open only creates that object when it is null.
            using (SimulatedRegister line = new SimulatedRegister("DP500"))
            {
                RegisterPort.OpenConnected(line);
                // The next RegisterPort.Open sets this back to 50.
                Module.Instance.ReadLoopWaitPeriod = 1;
                // InitECR followed by the command, as LineProtocolTests.Send builds a request.
                byte[] frame = Module.Instance.InitECR.Concat(Commands.ibfmChar).ToArray();
                frame[frame.Length - 1] ^= 1;   // the register leaves a wrong check unanswered
                // SendBasicSP reports the missing answer as the text "NO ANSWER".
                Assert.Equal("NO ANSWER", Module.Instance.CommunicationObject.SendBasicSP(frame));
            }
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            {
                RegisterPort.OpenConnected(register);
                // All eight departments arrive, so nothing left from the unanswered command
                // disturbs the read.
                Assert.Equal(8, ReadList(CommandBytes.READ_DEPARTMENTS, CommandType.Department_Read).Count);
            }
        }

        [Fact]
        public void RefusesAReplyWithAWrongCheck()
        {
            // The simulator corrupts the check of its reply to the given command.
            using (SimulatedRegister register = new SimulatedRegister("GP100", "--bad-check", "24"))
            {
                RegisterPort.OpenConnected(register);
                // Null because a box came instead of the list.
                Assert.Null(ReadList(CommandBytes.READ_DEPARTMENTS, CommandType.Department_Read));
                // The CRC box is the only one shown.
                Assert.Equal(new[] { Resource("sGreskaCRC") }, MessageBoxes.Shown);
                // The synchronous routine also returns null for the same reply.
                Assert.Null(CommandHandler.SendDataAndReadResponseGP100(CommandBytes.READ_DEPARTMENTS));
            }
        }
    }
}
