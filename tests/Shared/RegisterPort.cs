using System;
using System.IO.Ports;
using EleCasRegCom;

namespace Shared
{
    /// <summary>
    /// Opens the library on a simulated register as the program does: Module.Instance's settings
    /// as fMainForm.ReadParameters leaves them, the port opened as fMainForm.ConnectToECR opens it,
    /// InitECR built as ConnectToECR builds it, and Module.Instance.CommunicationObject.
    /// </summary>
    public static class RegisterPort
    {
        /// <summary>Open(register) and then the connect handshake (Connect).</summary>
        public static void OpenConnected(SimulatedRegister register, CodeType encoding = CodeType.SerbianLatin)
        {
            Open(register, "1", encoding);
            if (!Connect())
                throw new InvalidOperationException("the register did not answer the connect request");
        }

        /// <summary>Sets Module.Instance up for the register's model and opens the port on its link.
        /// Read loop wait period 50 ms, the settings dialog's default; ECR number as the "ECR number"
        /// setting.</summary>
        public static void Open(SimulatedRegister register, string ecrNumber = "1", CodeType encoding = CodeType.SerbianLatin)
        {
            Close();
            Module m = Module.Instance;
            m.ECRModel = (ECRModel)Enum.Parse(typeof(ECRModel), register.Model);
            m.DefaultVAT = "0";
            m.ECRNumber = ecrNumber;
            m.SleepPeriod = 10;
            m.ReadLoopWaitPeriod = 50;
            m.PortName = register.PortName;
            m.EncodingType = encoding;
            m.LoggingEnabled = false;
            m.BaudRate = m.ECRModel == ECRModel.GP100 ? 9600 : 38400;
            m.DataBits = 8;
            m.ReadLoopTimeout = 500;
            m.SerialPortReadTimeout = 200;
            m.StatusErrorsVisible = true;
            m.StopBits = StopBits.One;
            m.Parity = Parity.None;
            m.Handshake = Handshake.None;

            m.SerialPort.PortName = m.PortName;
            m.SerialPort.BaudRate = m.BaudRate;
            m.SerialPort.StopBits = m.StopBits;
            m.SerialPort.DataBits = m.DataBits;
            m.SerialPort.Parity = m.Parity;
            m.SerialPort.ReadTimeout = m.SerialPortReadTimeout;
            m.SerialPort.Open();
            if (!m.SerialPort.IsOpen)
                throw new InvalidOperationException("could not open " + m.PortName);

            if (m.ECRModel != ECRModel.GP100)
            {
                m.InitECR = new byte[Commands.SenderCommand.Length + 6];
                m.InitECR[0] = 19;
                m.InitECR[1] = 19;
                m.InitECR[2] = 17;
                m.InitECR[3] = 17;
                m.InitECR[4] = Commands.ZENNOVIKNumBytes(ecrNumber.Length == 1 ? "0" : ecrNumber.Substring(0, 1));
                m.InitECR[5] = Commands.ZENNOVIKNumBytes(ecrNumber.Length == 1 ? ecrNumber : ecrNumber.Substring(1, 1));
                Array.Copy(Commands.SenderCommand, 0, m.InitECR, 6, Commands.SenderCommand.Length);
            }
            if (m.CommunicationObject == null)
                m.CommunicationObject = new Communication();
        }

        /// <summary>The connect handshake of ConnectToECR: InitECR and Commands.InitializeECR, or for
        /// GP100 TEST_CONNECTION and GP100.CommandHandler.InitECR.</summary>
        public static bool Connect()
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
                return Module.Instance.SerialPort.Write(EleCasRegCom.GP100.CommandBytes.TEST_CONNECTION) == Status.Success
                    && EleCasRegCom.GP100.CommandHandler.InitECR();
            return Module.Instance.SerialPort.Write(Module.Instance.InitECR) == Status.Success && Commands.InitializeECR();
        }

        /// <summary>Stops a running worker and closes the port.</summary>
        public static void Close()
        {
            if (Module.Instance.CommunicationObject != null)
                Module.Instance.CommunicationObject.DestroyWorker(true);
            Module.Instance.SerialPort.Close();
        }
    }
}
