/*
 * Main window of a desktop tool that talks to a cash register over a serial port. The constructor
 * loads settings from the registry into the shared Module.Instance and uses the configured model
 * (GP100 or another) to decide which menu entries are visible and how they are labelled. The
 * connect button rereads those settings, opens the port, sends an initialization frame, then
 * queries the device's identity and writes model, IBFM, PIB and port data into the title bar. Menu
 * handlers pick a container panel by model and pass it to AddContainer, which keeps one instance
 * per container type in the lower split panel. ReadParameters must run before ConnectToECR,
 * because the port settings it fills are copied onto the port there, and SetBasicPar relies on the
 * InitECR frame that ConnectToECR builds.
 */
using EleCasRegCom;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using ECR.Containers;
using System.Reflection;
using System.IO;
using Module = EleCasRegCom.Module;
using GP100 = EleCasRegCom.GP100;

namespace ECR
{
    public partial class fMainForm : BaseForm
    {
        /// <summary>
        /// The container shown last. It starts as a plain ContainerBase, so the first AddContainer
        /// call for any of the containers the handlers create never matches it by type.
        /// </summary>
        ContainerBase currentContainer;
        /// <summary>
        /// Every container added so far, at most one per runtime type. Instances are kept and
        /// brought back to the front instead of being rebuilt.
        /// </summary>
        List<ContainerBase> containers;
        /// <summary>
        /// Shown in the title bar by both SetBasicPar and SetBasicParGP100.
        /// </summary>
        private string version = "";

        #region Constructors & initializers

        /// <summary>
        /// InitializeComponent has to come first, because ReadRegParams ends in SimpleLocalization,
        /// which writes to the tool strip items it creates.
        /// </summary>
        public fMainForm()
        {
            InitializeComponent();
            version = "2.8";
            currentContainer = new ContainerBase();
            containers = new List<ContainerBase>();
            // The port check result is not used here. The connect button calls ReadParameters
            // again before each connection attempt.
            ReadRegParams();
            Module.Instance.PortClosed += new Module.PortClosedEventHandler(Instance_PortClosed);
        }

        /// <summary>
        /// Runs when the Module reports that the port closed. It shows an error, drains, closes and
        /// disposes the port, then resets the connect button label and the title.
        /// </summary>
        void Instance_PortClosed(string Status)
        {
            MessageBox.Show("Došlo je do prekida serijske komunikacije sa kasom!", "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Module.Instance.SerialPort.DiscardOutBuffer();
            Module.Instance.SerialPort.DiscardInBuffer();
            Module.Instance.SerialPort.Close();
            Module.Instance.SerialPort.Dispose();
            // The control updates go through Invoke, so they run on the form's thread whichever
            // thread raised PortClosed.
            Invoke(new MethodInvoker(() =>
            {
                this.toolStripButton1.Text = ECR.Properties.Resources.sConnectECR;
                this.Text = Properties.Resources.sERKCOMMANDER;
            }));
        }





        /// <summary>
        /// Simple localization
        /// </summary>
        private void SimpleLocalization()
        {
            // Relies on ECRModel having been set by ReadParameters. The texts come from resources
            // first, and the model branch below then relabels or hides items.
            this.Text = ECR.Properties.Resources.sERKCOMMANDER;
            this.toolStripDropDownButton1.Text = ECR.Properties.Resources.sPodesavanjeAdministracija;
            this.toolStripDropDownButton2.Text = ECR.Properties.Resources.sPodesavanja;
            this.toolStripDropDownButton3.Text = ECR.Properties.Resources.sIzvestaji;
            this.toolStripButton1.Text = ECR.Properties.Resources.sConnectECR;
            this.toolStripButton3.Text = ECR.Properties.Resources.sPodesavanjaProg;
            this.toolStripButton2.Text = ECR.Properties.Resources.sHelp;
            this.artikliToolStripMenuItem.Text = ECR.Properties.Resources.sArtikli;
            this.operToolStripMenuItem.Text = ECR.Properties.Resources.sOperatori;
            this.zaglaToolStripMenuItem.Text = ECR.Properties.Resources.sKlisei;
            this.odeljToolStripMenuItem.Text = ECR.Properties.Resources.sOdeljenja;
            this.formIsToolStripMenuItem.Text = ECR.Properties.Resources.sFormatIsecka;
            this.configToolStripMenuItem.Text = ECR.Properties.Resources.sPodesavanja + " ZENNOVIK";
            this.promeToolStripMenuItem.Text = ECR.Properties.Resources.sIzvestajArtikli;
            this.izvestajArtToolStripMenuItem.Text = ECR.Properties.Resources.sItemsReportDetail;
            this.izvGrupeToolStripMenuItem.Text = ECR.Properties.Resources.sGrupniIzvestaj;
            this.izvStandToolStripMenuItem.Text = ECR.Properties.Resources.sStandsReport;
            this.operRegToolStripMenuItem.Text = ECR.Properties.Resources.sOperatorRegistri;
            this.zennovikRegToolStripMenuItem.Text = ECR.Properties.Resources.sZENNOVIKRegistri;

            // For GP100 the three items that stay visible are given new labels (journal,
            // parameters, advertisements) to match what their click handlers open for this model.
            // jounralToolStripMenuItem ends up hidden, because the later assignment overrides the
            // earlier one.
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                zennovikRegToolStripMenuItem.Visible = false;
                operRegToolStripMenuItem.Visible = false;
                izvestajArtToolStripMenuItem.Visible = izvGrupeToolStripMenuItem.Visible = izvStandToolStripMenuItem.Visible = false;
                promeToolStripMenuItem.Text = ECR.Properties.Resources.sJournalRacuni;
                formIsToolStripMenuItem.Text = ECR.Properties.Resources.sParameters;
                configToolStripMenuItem.Text = ECR.Properties.Resources.sReklamnePoruke;
                zaglaToolStripMenuItem.Visible = false;
                jounralToolStripMenuItem.Visible = true;
                odeljToolStripMenuItem.Visible = true;
                paramsToolStripMenuItem1.Visible = false;
                gprsToolStripMenuItem.Visible = false;
                jounralToolStripMenuItem.Visible = false;
                zaglaToolStripMenuItem.Visible = false;
                reklameToolStripMenuItem.Visible = false;
            }
            else
            {
                // For every other model, items not named here keep the visibility set in the
                // designer. Only GP100 versus non-GP100 matters, so the model SetBasicPar picks
                // later among the other models does not need a new pass.
                odeljToolStripMenuItem.Visible = false;
                toolStripButton3.Visible = true;
                gprsToolStripMenuItem1.Visible = false;
                memoryToolStripMenuItem.Visible = false;
                paramsToolStripMenuItem1.Visible = false;
                gprsToolStripMenuItem.Visible = false;
                reklameToolStripMenuItem.Visible = false;
                jounralToolStripMenuItem.Visible = false;
            }
        }

        private void ReadRegParams()
        {
            bool portOK = ReadParameters();
            SimpleLocalization();
        }

        /// <summary>
        /// Copies the settings from Module.Instance onto the port, opens it, then builds and writes
        /// an init frame chosen by model and by the length of the register number. Returns true
        /// only when initialization succeeds and the identity query has run. The write failure and
        /// init failure paths close the port before returning false.
        /// </summary>
        private bool ConnectToECR()
        {

            Module.Instance.SerialPort.PortName = Module.Instance.PortName;
            Module.Instance.SerialPort.BaudRate = Module.Instance.BaudRate;
            Module.Instance.SerialPort.StopBits = Module.Instance.StopBits;
            Module.Instance.SerialPort.DataBits = Module.Instance.DataBits;
            Module.Instance.SerialPort.Parity = Module.Instance.Parity;
            Module.Instance.SerialPort.Handshake = Module.Instance.Handshake;
            Module.Instance.SerialPort.ReadTimeout = Module.Instance.SerialPortReadTimeout;
            // Open reports its own error when the port is busy, missing or refused, and leaves it
            // closed; the check below then says which port could not be opened.
            Module.Instance.SerialPort.Open();
            

            if (Module.Instance.SerialPort.IsOpen == false)
            {
                MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaOtvatanjePorta, Module.Instance.PortName), ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                return false;
            }

            // ASCII digit bytes for the two-character register address placed in the init frame.
            byte c1 = 0;
            byte c2 = 0;

            // The register number from the registry. One character selects the first branch; any
            // other length, including empty, selects the second.
            string value = Module.Instance.ECRNumber;


            if (value.Length == 1)
            {
                // For GP100 the register number itself is not sent. A test-connection command is
                // written, then InitECR runs the handshake, then SetBasicParGP100 reads the
                // identity.
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    EventLogger.WriteInfoToFile("Init pomocu: " + Encoding.ASCII.GetString(GP100.CommandBytes.TEST_CONNECTION), true);
                    if (Module.Instance.SerialPort.Write(GP100.CommandBytes.TEST_CONNECTION) == Status.Success)
                    {
                        if (GP100.CommandHandler.InitECR() == false)
                        {
                            if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                            MessageBox.Show(ECR.Properties.Resources.sGreskaInitECR1, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        SetBasicParGP100();
                        return true;
                    }
                    else
                    {
                        if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                        MessageBox.Show(ECR.Properties.Resources.sGreskaECRnum, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                {
                    // A single digit is padded with a leading zero. For example "7" gives c1 = 48
                    // and c2 = 55, so bytes 4 and 5 of the frame read "07".
                    if (char.IsDigit(value, 0))
                    {
                        c1 = ZENNOVIKNumBytes("0");
                        c2 = ZENNOVIKNumBytes(value);
                        // Frame layout: four fixed bytes, the two address digits, then
                        // SenderCommand. It is kept on Module.Instance because SetBasicPar puts it
                        // in front of every query it sends.
                        Module.Instance.InitECR = new byte[Commands.SenderCommand.Length + 6];
                        Module.Instance.InitECR[0] = 19;
                        Module.Instance.InitECR[1] = 19;
                        Module.Instance.InitECR[2] = 17;
                        Module.Instance.InitECR[3] = 17;
                        Module.Instance.InitECR[4] = c1;
                        Module.Instance.InitECR[5] = c2;
                        Array.Copy(Commands.SenderCommand, 0, Module.Instance.InitECR, 6, Commands.SenderCommand.Length);
                        EventLogger.WriteInfoToFile("Init pomocu: " + System.Text.Encoding.ASCII.GetString(Module.Instance.InitECR) + " c1:" + c1.ToString() + " c2:" + c2.ToString(), true);
                        if (Module.Instance.SerialPort.Write(Module.Instance.InitECR) == Status.Success)
                        {

                            // Writing the frame is not enough: the connection counts only if this
                            // follow-up initialization also reports success.
                            if (Commands.InitializeECR() == false)
                            {
                                if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                                MessageBox.Show(ECR.Properties.Resources.sGreskaInitECR1, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }

                            SetBasicPar();
                            return true;
                        }
                        else
                        {
                            if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                            MessageBox.Show(ECR.Properties.Resources.sGreskaInitECR12, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                    }
                    else
                    {
                        MessageBox.Show(ECR.Properties.Resources.sGreskaECRnum, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            else
            {
                // For GP100, a register number that is not exactly one character does nothing here
                // and reaches the final return false without a message.
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {

                }
                else
                {
                    // Only the first two characters are used and both must be digits. For example
                    // "12" gives 49 and 50, "123" ignores the 3, and "1a" is rejected.
                    if (value.Length > 1 && char.IsDigit(value, 0) && char.IsDigit(value, 1))
                    {

                        string c1s = value.Substring(0, 1);
                        string c2s = value.Substring(1, 1);
                        c1 = ZENNOVIKNumBytes(c1s);
                        c2 = ZENNOVIKNumBytes(c2s);

                        Module.Instance.InitECR = new byte[Commands.SenderCommand.Length + 6];
                        Module.Instance.InitECR[0] = 19;
                        Module.Instance.InitECR[1] = 19;
                        Module.Instance.InitECR[2] = 17;
                        Module.Instance.InitECR[3] = 17;
                        Module.Instance.InitECR[4] = c1;
                        Module.Instance.InitECR[5] = c2;
                        Array.Copy(Commands.SenderCommand, 0, Module.Instance.InitECR, 6, Commands.SenderCommand.Length);

                        if (Module.Instance.SerialPort.Write(Module.Instance.InitECR) == Status.Success)
                        {

                            if (Commands.InitializeECR() == false)
                            {
                                if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                                MessageBox.Show(ECR.Properties.Resources.sGreskaInitECR13, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }

                            SetBasicPar();
                            return true;
                        }
                        else
                        {
                            if (Module.Instance.SerialPort.IsOpen) Module.Instance.SerialPort.Close();
                            MessageBox.Show(ECR.Properties.Resources.sGreskaInitECR14, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(ECR.Properties.Resources.sGreskaECRnum, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads fiscal memory status, takes bytes 20–27 as the IBFM (decoded by
        /// HARCodeTable.EncodeGp100Bytes) and bytes 28–43 as the PIB, and appends them to the
        /// current title instead of replacing it. A null or short reply skips the title update.
        /// </summary>
        private void SetBasicParGP100()
        {
            byte[] ibfmpib = GP100.CommandHandler.SendDataAndReadResponseGP100(GP100.CommandBytes.FISCAL_MEMORY_STATUS);
            if (ibfmpib != null && ibfmpib.Length > 42)
            {
                string ibfmpib_str = "";

                byte[] ibfm_bytes = new byte[8];
                Array.Copy(ibfmpib, 20, ibfm_bytes, 0, 8);

                ibfmpib_str = "IBFM: " + HARCodeTable.EncodeGp100Bytes(ibfm_bytes).Trim();

                byte[] pib_bytes = new byte[16];
                Array.Copy(ibfmpib, 28, pib_bytes, 0, 16);

                // Only the first 9 characters of the trimmed PIB field are kept; a shorter PIB is
                // kept whole.
                string pib = Encoding.ASCII.GetString(pib_bytes).Trim();
                ibfmpib_str = ibfmpib_str + " PIB: " + pib.Substring(0, Math.Min(9, pib.Length));

                this.Text = this.Text + " v" + version + " Model: " + Module.Instance.ECRModel.ToString() + " " + ibfmpib_str + " Port: " + Module.Instance.PortName + " BaudRate: " + Module.Instance.BaudRate.ToString();


            }
            // Decides GP100 mode from the device status reply. A null or short reply leaves GPMode
            // as it was.
            byte[] devstatus = GP100.CommandHandler.SendDataAndReadResponseGP100(GP100.CommandBytes.DEVICE_STATUS);
            if (devstatus != null && devstatus.Length > 15)
            {
                byte[] received_data = Module.Instance.GetDataFromReceivedArray(devstatus);
                byte[] conv_data = new byte[16];
                Array.Copy(received_data, 0, conv_data, 0, 16);
                // BitConverter reads the first two payload bytes in the machine's byte order,
                // which is little-endian on usual Windows hardware. For example B0 01 gives 0x01B0
                // = 432, which selects PrinterMode, while AF 01 gives 431, which selects ECRMode.
                Int16 conv_data1 = BitConverter.ToInt16(conv_data, 0);
                if (conv_data1 >= 0x1b0)
                    Module.Instance.GPMode = GPMode.PrinterMode;
                else
                    Module.Instance.GPMode = GPMode.ECRMode;
            }
        }

        /// <summary>
        /// Sends four queries (IBFM characters, IBFM number, PIB, and the ReadRF data), each
        /// prefixed with the InitECR frame, and splits each text reply on ';'. The item database
        /// size comes from ReadRF. The model and title come from field 2 of the other three
        /// replies.
        /// </summary>
        private void SetBasicPar()
        {


            byte[] ibfmpib = new byte[Module.Instance.InitECR.Length + Commands.ibfmChar.Length];
            Array.Copy(Module.Instance.InitECR, 0, ibfmpib, 0, Module.Instance.InitECR.Length);
            Array.Copy(Commands.ibfmChar, 0, ibfmpib, Module.Instance.InitECR.Length, Commands.ibfmChar.Length);
            string ibfmCharReply = Module.Instance.CommunicationObject.SendBasicSP(ibfmpib);

            byte[] ibfmpib1 = new byte[Module.Instance.InitECR.Length + Commands.ibfmNum.Length];
            Array.Copy(Module.Instance.InitECR, 0, ibfmpib1, 0, Module.Instance.InitECR.Length);
            Array.Copy(Commands.ibfmNum, 0, ibfmpib1, Module.Instance.InitECR.Length, Commands.ibfmNum.Length);
            string ibfmNumReply = Module.Instance.CommunicationObject.SendBasicSP(ibfmpib1);

            byte[] pib = new byte[Module.Instance.InitECR.Length + Commands.pib.Length];
            Array.Copy(Module.Instance.InitECR, 0, pib, 0, Module.Instance.InitECR.Length);
            Array.Copy(Commands.pib, 0, pib, Module.Instance.InitECR.Length, Commands.pib.Length);
            string pibReply = Module.Instance.CommunicationObject.SendBasicSP(pib);


            byte[] ReadRFcommand = new byte[Module.Instance.InitECR.Length + Commands.ReadRF.Length];
            Array.Copy(Module.Instance.InitECR, 0, ReadRFcommand, 0, Module.Instance.InitECR.Length);
            Array.Copy(Commands.ReadRF, 0, ReadRFcommand, Module.Instance.InitECR.Length, Commands.ReadRF.Length);
            string ReadRFs = Module.Instance.CommunicationObject.SendBasicSP(ReadRFcommand);

            string[] ibfmdata = ibfmCharReply.Split(';');
            string[] ibfmnum = ibfmNumReply.Split(';');
            string[] pibdata = pibReply.Split(';');
            string[] ReadRF = ReadRFs.Split(';');

            try
            {
                // Field 8 of the reply holds the item database size. A value that is not a number,
                // or a reply without it, falls back to 2, so the connection still completes with a
                // default database size.
                string pluSize = ReadRF[8];
                Module.Instance.PluSize = Convert.ToInt32(pluSize);
            }
            catch (Exception ex)
            {
                EventLogger.WriteInfoToFile("Velicina baze nije uspesno procitana iz kase", true);
                Module.Instance.PluSize = 2;
            }


            // A reply without field 2 (a short one, or "NO ANSWER") leaves the model and the title
            // as they are, as SetBasicParGP100 does with a short reply.
            if (ibfmdata.Length < 3 || ibfmnum.Length < 3 || pibdata.Length < 3)
                return;

            bool notFiscalised = false;
            // Field 2 of the IBFM character reply is converted to the configured script. The
            // converted text is what the model switch below compares.
            string codePage = ibfmdata[2];
            if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                codePage = HARCodeTable.EncodeToType(ibfmdata[2], CodeType.SerbianCyrillic);
            else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                codePage = HARCodeTable.EncodeToType(ibfmdata[2], CodeType.SerbianLatin);

            string ibfmpibval;


            // A 9-character PIB is shown as it is. Otherwise an IBFM number of "000000" marks the
            // device as not fiscalised and shows a resource text instead of the PIB.
            if (pibdata[2].Length == 9)
                ibfmpibval = "IBFM: " + codePage + ibfmnum[2] + " PIB: " + pibdata[2];
            else
            {

                if (ibfmnum[2] == "000000")
                {
                    notFiscalised = true;
                    ibfmpibval = "IBFM: " + codePage + ibfmnum[2] + " PIB: " + ECR.Properties.Resources.sNijeFisk;
                }
                else
                    ibfmpibval = "IBFM: " + codePage + ibfmnum[2] + " PIB: " + pibdata[2];
            }


            switch (codePage)
            {
                case "АД":
                    Module.Instance.ECRModel = ECRModel.DP500;
                    break;
                // This label and the next look alike but differ in their characters, so both
                // spellings map to DP50D.
                case "AE":
                    Module.Instance.ECRModel = ECRModel.DP50D;
                    break;
                case "АЕ":
                    Module.Instance.ECRModel = ECRModel.DP50D;
                    break;
                case "АЗ":
                    Module.Instance.ECRModel = ECRModel.MP55LD;
                    break;
                // An unknown code falls back on the not-fiscalised flag. The flag is set only when
                // the PIB is not 9 characters long and the number field reads "000000".
                default:
                    if (notFiscalised)
                        Module.Instance.ECRModel = ECRModel.MP55;
                    else
                        Module.Instance.ECRModel = ECRModel.DP50;
                    break;
            }
            // Replaces the whole title, unlike the GP100 path, which appends to it.
            this.Text = "v" + version + " Model: " + Module.Instance.ECRModel.ToString() + " " + ibfmpibval + " Port: " + Module.Instance.PortName + " BaudRate: " + Module.Instance.BaudRate.ToString();
        }



        /// <summary>
        /// Loads the registry settings into Module.Instance and returns whether the port settings
        /// are usable. False comes back when baud rate or data bits don't parse, when the port name
        /// is not among the system's ports, or when stop bits, parity or handshake text is not
        /// recognised. Any other exception shows a message, is logged, and returns false.
        /// </summary>
        private bool ReadParameters()
        {
            bool portOK = true;

            try
            {
                RegistryEditor registyEditor = new RegistryEditor();
                // Unknown or empty model text falls back to MP55.
                string zennovikModel = registyEditor.ReadSettings(RegistryKeyName.ECRModel);
                switch (zennovikModel)
                {
                    case "DP500":
                        Module.Instance.ECRModel = ECRModel.DP500;
                        break;
                    case "DP50D":
                        Module.Instance.ECRModel = ECRModel.DP50D;
                        break;
                    case "MP55LD":
                        Module.Instance.ECRModel = ECRModel.MP55LD;
                        break;
                    case "GP100":
                        Module.Instance.ECRModel = ECRModel.GP100;
                        break;
                    default:
                        Module.Instance.ECRModel = ECRModel.MP55;
                        break;
                }

                Module.Instance.DefaultVAT = registyEditor.ReadSettings(RegistryKeyName.VAT).ToString();
                Module.Instance.ECRNumber = registyEditor.ReadSettings(RegistryKeyName.NumECR).ToString();
                // A non-numeric value throws here and is handled by the outer catch, which shows
                // the registry error message.
                Module.Instance.SleepPeriod = Convert.ToInt32(registyEditor.ReadSettings(RegistryKeyName.SleepPeriod));
                Module.Instance.ReadLoopWaitPeriod = Convert.ToInt32(registyEditor.ReadSettings(RegistryKeyName.ReadLoopWaitPeriod));
                Module.Instance.PortName = registyEditor.ReadSettings(RegistryKeyName.PortName);

                // Only the exact text "SerCyr" selects Cyrillic. Anything else, including a
                // missing value, selects Latin.
                if (registyEditor.ReadSettings(RegistryKeyName.Lang) == "SerCyr")
                    Module.Instance.EncodingType = CodeType.SerbianCyrillic;
                else
                    Module.Instance.EncodingType = CodeType.SerbianLatin;


                if (registyEditor.ReadSettings(RegistryKeyName.Log) == "1")
                    Module.Instance.LoggingEnabled = true;
                else
                    Module.Instance.LoggingEnabled = false;


                // Only GP100 takes its baud rate from the registry; every other model is fixed at
                // 38400. A parse failure here returns false without a message and skips all the
                // settings below.
                try
                {
                    if (Module.Instance.ECRModel == ECRModel.GP100)
                        Module.Instance.BaudRate = Convert.ToInt32(registyEditor.ReadSettings(RegistryKeyName.BaudRate));
                    else
                        Module.Instance.BaudRate = 38400;
                    Module.Instance.DataBits = Convert.ToInt32(registyEditor.ReadSettings(RegistryKeyName.DataBits));
                }
                catch (Exception exc)
                {
                    portOK = false;
                    return portOK;
                }

                // The match is an exact, case-sensitive string comparison. A missing port returns
                // before the timeouts and line settings below are assigned.
                string[] portNames = SerialPort.GetPortNames();
                bool portFound = false;
                foreach (string port in portNames)
                {
                    if (port == Module.Instance.PortName)
                    {
                        portFound = true;
                        break;
                    }
                }
                if (!portFound)
                {
                    portOK = false;
                    return portOK;
                }


                // Fixed values. SerialPortReadTimeout becomes SerialPort.ReadTimeout in
                // ConnectToECR, so reads wait 200 ms.
                Module.Instance.ReadLoopTimeout = 500;
                Module.Instance.SerialPortReadTimeout = 200;
                // Only "0" hides status errors; any other value, or a missing one, shows them.
                if (registyEditor.ReadSettings(RegistryKeyName.StatusVisible) == "0")
                    Module.Instance.StatusErrorsVisible = false;
                else
                    Module.Instance.StatusErrorsVisible = true;


                // The text must match the enum name exactly. Unlike the early returns above, an
                // unrecognised value here only clears portOK, so the parity and handshake switches
                // still run.
                switch (registyEditor.ReadSettings(RegistryKeyName.StopBits))
                {
                    case "None":
                        Module.Instance.StopBits = StopBits.None;
                        break;
                    case "One":
                        Module.Instance.StopBits = StopBits.One;
                        break;
                    case "OnePointFive":
                        Module.Instance.StopBits = StopBits.OnePointFive;
                        break;
                    case "Two":
                        Module.Instance.StopBits = StopBits.Two;
                        break;
                    default:
                        portOK = false;
                        break;
                }

                switch (registyEditor.ReadSettings(RegistryKeyName.Parity))
                {
                    case "None":
                        Module.Instance.Parity = Parity.None;
                        break;
                    case "Space":
                        Module.Instance.Parity = Parity.Space;
                        break;
                    case "Mark":
                        Module.Instance.Parity = Parity.Mark;
                        break;
                    case "Even":
                        Module.Instance.Parity = Parity.Even;
                        break;
                    case "Odd":
                        Module.Instance.Parity = Parity.Odd;
                        break;
                    default:
                        portOK = false;
                        break;
                }

                switch (registyEditor.ReadSettings(RegistryKeyName.Handshake))
                {
                    case "None":
                        Module.Instance.Handshake = Handshake.None;
                        break;
                    case "RequestToSend":
                        Module.Instance.Handshake = Handshake.RequestToSend;
                        break;
                    case "RequestToSendXOnXOff":
                        Module.Instance.Handshake = Handshake.RequestToSendXOnXOff;
                        break;
                    case "XOnXOff":
                        Module.Instance.Handshake = Handshake.XOnXOff;
                        break;
                    default:
                        portOK = false;
                        break;
                }

                return portOK;
            }
            catch (Exception exc)
            {
                MessageBox.Show(ECR.Properties.Resources.sGreskaPrilikomCitanjaReg, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                EventLogger.WriteInfoToFile(ECR.Properties.Resources.sGreskaPrilikomCitanjaReg + "  " + exc.Message, true);
                return false;
            }
        }








        /// <summary>
        /// Maps a one-digit string to its ASCII code, for example "5" to 53. Any other input,
        /// including an empty or multi-character string, gives 48, the code for "0".
        /// </summary>
        private byte ZENNOVIKNumBytes(string str)
        {
            byte convertedByte;
            switch (str)
            {
                case "0":
                    convertedByte = 48;
                    break;
                case "1":
                    convertedByte = 49;
                    break;
                case "2":
                    convertedByte = 50;
                    break;
                case "3":
                    convertedByte = 51;
                    break;
                case "4":
                    convertedByte = 52;
                    break;
                case "5":
                    convertedByte = 53;
                    break;
                case "6":
                    convertedByte = 54;
                    break;
                case "7":
                    convertedByte = 55;
                    break;
                case "8":
                    convertedByte = 56;
                    break;
                case "9":
                    convertedByte = 57;
                    break;
                default:
                    convertedByte = 48;
                    break;
            }

            return convertedByte;
        }



        /// <summary>
        /// Shows the container matching the given one's exact runtime type. If that type is already
        /// current, nothing happens. If an instance of that type is stored, it is reused and the
        /// new instance is dropped. Otherwise the new one is docked, added to the panel and the
        /// list, and brought to the front.
        /// </summary>
        private void AddContainer(ContainerBase container)
        {
            // Exact type equality is used, so a derived container and its base type count as
            // different entries.
            if (!Object.Equals(currentContainer.GetType(), container.GetType()))
            {
                bool containerExists = false;
                foreach (ContainerBase existingcontainer in containers)
                {
                    if (Object.Equals(existingcontainer.GetType(), container.GetType()))
                    {
                        currentContainer = existingcontainer;
                        existingcontainer.BringToFront();
                        containerExists = true;
                        Invalidate();
                    }
                }

                if (containerExists == false)
                {
                    currentContainer = container;
                    container.Dock = DockStyle.Fill;
                    try
                    {
                        splitContainer1.Panel2.Controls.Add(container);
                        containers.Add(container);
                    }
                    catch (Exception ex)
                    {
                        splitContainer1.Panel2.Controls.Add(container);
                        containers.Add(container);
                    }
                    // Controls.Add places a new control at the back of the z-order, behind
                    // pictureBox1 and earlier containers, so it has to be brought to the front to
                    // be seen.
                    container.BringToFront();
                    Invalidate();
                }
            }
        }
        #endregion

        #region handlers


        /// <summary>
        /// Closes the port on exit if it is still open. Any exception during closing shows a
        /// generic message instead of propagating.
        /// </summary>
        private void fMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (EleCasRegCom.Module.Instance.SerialPort.IsOpen) EleCasRegCom.Module.Instance.SerialPort.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured during program closing, please contact support.");
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }


        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void button3_Click(object sender, EventArgs e)
        {

        }

        private void button5_Click(object sender, EventArgs e)
        {

        }

        private void button6_Click(object sender, EventArgs e)
        {

        }

        private void button7_Click(object sender, EventArgs e)
        {

        }

        private void button8_Click(object sender, EventArgs e)
        {

        }

        private void button9_Click(object sender, EventArgs e)
        {

        }

        private void button10_Click(object sender, EventArgs e)
        {

        }

        private void button11_Click(object sender, EventArgs e)
        {

        }

        private void button12_Click(object sender, EventArgs e)
        {

        }

        private void button4_Click(object sender, EventArgs e)
        {

        }

        private void button13_Click(object sender, EventArgs e)
        {

        }

        private void button14_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens ZennovikHelp.chm from the folder of the entry assembly. Any failure, such as a
        /// missing file, shows the "not found" message.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            try
            {
                Assembly MyAssembly = Assembly.GetEntryAssembly();
                string MyPath = Path.GetDirectoryName(MyAssembly.Location);

                Help.ShowHelp(this, MyPath + "\\ZennovikHelp.chm");

            }
            catch (Exception ex)
            {
                MessageBox.Show("Help fajl nije pronadjen.", "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The same menu item opens a journal on GP100 and an items report on other models,
        /// matching the label SimpleLocalization gives it.
        /// </summary>
        private void promeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
                AddContainer(new ContainerJournal());
            else
                AddContainer(new ContainerItemsReport());
        }

        private void izvestajArtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerItemReportDetail());
        }

        private void izvGrupeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerGroupsReport());
        }

        private void izvStandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerStandsReport());
        }

        private void operRegToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerOperatorRegisters());
        }

        private void zennovikRegToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerECRRegisters());
        }

        private void artikliToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                AddContainer(new ContainerItemsGP100());
            }
            else
                AddContainer(new ContainerItems());
        }

        private void operToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                AddContainer(new ContainerCashiers());
            }
            else
                AddContainer(new ContainerOperators());
        }

        private void zaglaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerCliches());
        }

        private void odeljToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerDepartments());
        }

        private void jounralToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerJournal());
        }

        private void reklameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerAdvertisement());
        }

        private void paramsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void paramsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerParameters());
        }

        /// <summary>
        /// This item and gprsToolStripMenuItem1 both open ContainerGPRS, so AddContainer gives them
        /// the same instance.
        /// </summary>
        private void gprsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerGPRS());
        }

        /// <summary>
        /// On GP100 this opens ContainerParameters, the same type paramsToolStripMenuItem1 opens,
        /// so both items share one stored instance.
        /// </summary>
        private void formIsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                AddContainer(new ContainerParameters());
            }
            else
                AddContainer(new ContainerReceiptFormat());
        }

        /// <summary>
        /// On GP100 this opens ContainerAdvertisement, the same type the advertisements item opens,
        /// so the instance is shared.
        /// </summary>
        private void configToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Module.Instance.ECRModel == ECRModel.GP100)
            {
                AddContainer(new ContainerAdvertisement());
            }
            else
                AddContainer(new ContainerConfiguration());
        }

        /// <summary>
        /// The settings dialog opens only while the port is closed; otherwise the user just gets a
        /// warning.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                MessageBox.Show(ECR.Properties.Resources.sUpozorenjePortOtvoren, ECR.Properties.Resources.sUpozorenje, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                fPortSettings frmSettings = new fPortSettings(true);
                frmSettings.ShowDialog();
            }
        }

        /// <summary>
        /// Works as a connect/disconnect toggle based on whether the port is open. Connecting
        /// rereads the registry first, so changes saved in the settings dialog apply on the next
        /// attempt.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {

            if (Module.Instance.SerialPort.IsOpen)
            {
                Module.Instance.SerialPort.DiscardOutBuffer();
                Module.Instance.SerialPort.DiscardInBuffer();
                Module.Instance.SerialPort.Close();
                Module.Instance.SerialPort.Dispose();


                // The label and title are reset only after the port reports that it is closed.
                if (Module.Instance.SerialPort.IsOpen == false)
                {
                    this.toolStripButton1.Text = ECR.Properties.Resources.sConnectECR;
                    this.Text = Properties.Resources.sERKCOMMANDER;
                }
            }
            else
            {
                if (ReadParameters())
                {
                    if (ConnectToECR())
                    {
                        if (Module.Instance.SerialPort.IsOpen)
                        {
                            // The shared article list on Module.Instance is emptied on every
                            // successful connection.
                            Module.Instance.CurrentArticleList.Clear();

                            this.toolStripButton1.Text = ECR.Properties.Resources.sDisconnectECR;
                        }
                    }
                }
                else
                {
                    // When the port parameters are unusable, the user may open the settings
                    // dialog. After saving there, the button has to be clicked again to connect.
                    DialogResult res = MessageBox.Show(ECR.Properties.Resources.sGreskaParametriPortaNisuPodeseni, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (res == DialogResult.Yes)
                    {
                        fPortSettings frmSettings = new fPortSettings(true);
                        frmSettings.ShowDialog();
                    }
                }
            }
        }

        private void gprsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerGPRS());
        }

        private void memoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddContainer(new ContainerMemory());
        }

        #endregion








    }
}
