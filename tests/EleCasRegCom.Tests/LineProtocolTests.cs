/*
 * Exercises the line protocol of the DP500 and DP50D models against a simulated register. Send
 * puts Module.Instance.InitECR, built by RegisterPort.Open, in front of each command and returns
 * SendBasicSP's reply text, which Field splits at ';'. ReadList starts a list command with
 * SendReadSP and waits for its ResponseListRecived event.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using Shared;
using Xunit;

namespace EleCasRegCom.Tests
{
    /// <summary>
    /// The line protocol against the simulated register (stubs/), through the library as the
    /// program uses it.
    /// </summary>
    public class LineProtocolTests
    {
        private static string Field(string reply, int index)
        {
            // An index past the last field throws IndexOutOfRangeException.
            return reply.Split(';')[index];
        }

        private static string Send(byte[] command)
        {
            // The InitECR prefix goes first, then the command bytes.
            byte[] request = new byte[Module.Instance.InitECR.Length + command.Length];
            Module.Instance.InitECR.CopyTo(request, 0);
            command.CopyTo(request, Module.Instance.InitECR.Length);
            return Module.Instance.CommunicationObject.SendBasicSP(request);
        }

        /// <summary>A list command (Operators_Read, DetailItemsReport) with its list event.</summary>
        private static RRListEventArgs ReadList(CommandType type)
        {
            RRListEventArgs result = null;
            ResponseListRecievedHandler handler = (sender, e) => result = e;
            Communication communication = Module.Instance.CommunicationObject;
            communication.ResponseListRecived += handler;
            try
            {
                Assert.Equal(Status.Success, communication.SendReadSP(new byte[] { 10 }, type));
                // Waits for the list event, which the worker raises on its own thread.
                Assert.True(Wait.Until(() => result != null));
            }
            finally
            {
                // Unsubscribed in finally so that a failed assertion does not leave the handler on
                // the shared object.
                communication.ResponseListRecived -= handler;
            }
            Assert.Equal(type, result.CommandType);
            return result;
        }

        /// <summary>The connect reply's check bytes are kept, also when one of them is 0A.</summary>
        [Theory]
        [InlineData("ECR;01;")]
        [InlineData("ECR;01;11;")]
        [InlineData("ECR;01;59;")]
        public void ConnectsAndReadsTheIdentity(string initReply)
        {
            // Each case has the simulator send a different connect reply.
            using (SimulatedRegister register = new SimulatedRegister("DP500", "--init-reply", initReply))
            {
                RegisterPort.Open(register);
                // The connect request is written raw first, then InitializeECR reads the reply.
                Assert.Equal(Status.Success, Module.Instance.SerialPort.Write(Module.Instance.InitECR));
                Assert.True(Commands.InitializeECR());
                // BuildCRC returns the framed reply ending in its two CRC-16 bytes, which
                // InitializeECR must store in CRC1 and CRC2.
                byte[] frame = new CRCalculator(CRCalculator.CRCType.CRC_16).BuildCRC(Encoding.ASCII.GetBytes("\n" + initReply + "\r"));
                Assert.Equal(frame[frame.Length - 2], Module.Instance.CRC1);
                Assert.Equal(frame[frame.Length - 1], Module.Instance.CRC2);
                // Field 2 of the IBFM reply is compared as raw reply text.
                Assert.Equal("`d", Field(Send(Commands.ibfmChar), 2));
                Assert.Equal("101234567", Field(Send(Commands.pib), 2));
            }
        }

        [Fact]
        public void ReadsTheThirtyOperators()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP50D"))
            {
                RegisterPort.OpenConnected(register);
                RRListEventArgs result = ReadList(CommandType.Operators_Read);
                Assert.Equal(Status.Success, result.CommandStatus);
                // One entry per operator, 30 in all.
                Assert.Equal(30, result.RecievedBytes.Count);
                // Entry 1's field 2 holds the operator's name.
                Assert.Equal("JELENA", Field(Encoding.ASCII.GetString(result.RecievedBytes[1]), 2));
            }
        }

        /// <summary>The detail items report goes on past a sold item whose article the register
        /// refuses.</summary>
        [Fact]
        public void DetailItemsReportSkipsARefusedArticle()
        {
            // The simulator refuses the article of sold item 2.
            using (SimulatedRegister register = new SimulatedRegister("DP500", "--refuse-item", "2"))
            {
                RegisterPort.OpenConnected(register);
                // Field 0 is the item number, and only items 1 and 5 come back, so the report does
                // not stop at the refused item.
                Assert.Equal(new[] { "1", "5" }, ReadList(CommandType.DetailItemsReport).RecievedBytes.Select(b => Field(Encoding.ASCII.GetString(b), 0)));
            }
        }

        [Fact]
        public void RefusesAReplyWithAWrongCheck()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP500", "--bad-check", "R2"))
            {
                RegisterPort.OpenConnected(register);
                MessageBoxes.Clear();
                // The list event still arrives, but with no entries.
                Assert.Empty(ReadList(CommandType.Operators_Read).RecievedBytes);
                string badCheck = (string)typeof(Communication).Assembly.GetType("EleCasRegCom.Properties.Resources")
                    .GetProperty("sGreskaCRC", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Assert.Equal(new[] { badCheck }, MessageBoxes.Shown);
            }
        }
    }
}
