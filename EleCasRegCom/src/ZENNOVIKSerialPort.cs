/*
 * Wraps a single SerialPort, passing settings and reads straight through and returning a Status
 * from each write. Writes return Status.PortClosed without touching a port that is not open. The
 * byte-array write also records the bytes as Module.Instance.LastCommand, clears pending input
 * first and reports an exception through Module.Instance.OnPortClosed. Open shows an error message
 * box instead of throwing, so callers check IsOpen afterwards, while Close ignores errors.
 */
namespace EleCasRegCom
{
  public class ZENNOVIKSerialPort
  {
    #region Private variable

    System.IO.Ports.SerialPort _sPort;

    #endregion

    #region Event

    public event System.IO.Ports.SerialDataReceivedEventHandler DataReceived;

    #endregion

    #region Konstruktor

    public ZENNOVIKSerialPort()
    {
      _sPort = new System.IO.Ports.SerialPort();
      _sPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(_sPort_DataReceived);
    }

    #endregion

    #region Private event

    private void _sPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Returns Success only when the port is open and the write does not throw; any exception is
    /// reported as "Write" to OnPortClosed and ends in PortClosed.
    /// </summary>
    public Status Write(byte[] bytes)
    {
      try
      {
        if (_sPort.IsOpen)
        {
          // Stored before sending, so LastCommand holds these bytes even when the write then
          // fails.
          Module.Instance.LastCommand = bytes;

          // Drops stale input so that bytes read after this command belong to its reply, not to
          // earlier traffic.
          if (_sPort.BytesToRead > 0) _sPort.DiscardInBuffer();

          _sPort.Write(bytes, 0, bytes.Length);

          return Status.Success;
        }
      }
      catch (System.Exception)
      {
        Module.Instance.OnPortClosed("Write");
      }

      return Status.PortClosed;
    }

    /// <summary>
    /// Unlike the byte-array overload, the string and char-array writes neither record the command
    /// nor catch exceptions from the port.
    /// </summary>
    public Status Write(string text)
    {
      if (_sPort.IsOpen)
      {
        _sPort.Write(text);
        return Status.Success;
      }
      else
        return Status.PortClosed;
    }

    public Status Write(char[] chars)
    {
      if (_sPort.IsOpen)
      {
        _sPort.Write(chars, 0, chars.Length);
        return Status.Success;
      }
      else
        return Status.PortClosed;
    }

    /// <summary>
    /// Sends the one ACK byte from Enums.ASCII_CHARACTERS; nothing is written when the port is
    /// closed.
    /// </summary>
    public Status SendConfirmationByte()
    {
      if (_sPort.IsOpen)
      {
        byte[] sendingByte = new byte[1];
        sendingByte[0] = (byte)Enums.ASCII_CHARACTERS.ACK;

        _sPort.Write(sendingByte, 0, sendingByte.Length);

        return Status.Success;
      }
      else
        return Status.PortClosed;
    }

    public string ReadExisting()
    {
      return _sPort.ReadExisting();
    }

    /// <summary>
    /// SerialPort.ReadByte blocks until a byte arrives and throws TimeoutException once ReadTimeout
    /// passes.
    /// </summary>
    public int ReadByte()
    {
      return _sPort.ReadByte();
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      return _sPort.Read(buffer, offset, count);
    }

    public int Read(char[] buffer, int offset, int count)
    {
      return _sPort.Read(buffer, offset, count);
    }

    /// <summary>
    /// Errors while closing are ignored so shutdown can continue; a port that is not open is left
    /// alone.
    /// </summary>
    public void Close()
    {
      if (_sPort.IsOpen)
      {
        try
        {
          _sPort.Close();
        }
        catch (System.Exception)
        {
          //не нужно писать сообщений
        }
      }
    }

    /// <summary>
    /// Both catch blocks show the same box, the exception message placed into the sGreskaCOMPort
    /// resource text; nothing is rethrown.
    /// </summary>
    public void Open()
    {
      try
      {
        _sPort.Open();
      }
      catch (System.IO.IOException ex)
      {
        System.Windows.Forms.MessageBox.Show(
              string.Format(EleCasRegCom.Properties.Resources.sGreskaCOMPort, ex.Message),
              EleCasRegCom.Properties.Resources.sGreska,
              System.Windows.Forms.MessageBoxButtons.OK,
              System.Windows.Forms.MessageBoxIcon.Error
              );
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(
              string.Format(EleCasRegCom.Properties.Resources.sGreskaCOMPort, ex.Message),
              EleCasRegCom.Properties.Resources.sGreska,
              System.Windows.Forms.MessageBoxButtons.OK,
              System.Windows.Forms.MessageBoxIcon.Error
              );
      }
    }

    public void DiscardInBuffer()
    {
      _sPort.DiscardInBuffer();
    }

    public void DiscardOutBuffer()
    {
      _sPort.DiscardOutBuffer();
    }

    public void Dispose()
    {
      _sPort.Dispose();
    }

    #endregion

    #region Public property

    public bool IsOpen
    {
      get { return _sPort.IsOpen; }
    }

    public string PortName
    {
      get { return _sPort.PortName; }
      set { _sPort.PortName = value; }
    }

    public int BaudRate
    {
      get { return _sPort.BaudRate; }
      set { _sPort.BaudRate = value; }
    }

    public int DataBits
    {
      get { return _sPort.DataBits; }
      set { _sPort.DataBits = value; }
    }

    public System.IO.Ports.Parity Parity
    {
      get { return _sPort.Parity; }
      set { _sPort.Parity = value; }
    }

    public System.IO.Ports.StopBits StopBits
    {
      get { return _sPort.StopBits; }
      set { _sPort.StopBits = value; }
    }

    public System.IO.Ports.Handshake Handshake
    {
      get { return _sPort.Handshake; }
      set { _sPort.Handshake = value; }
    }

    /// <summary>
    /// Milliseconds the blocking Read and ReadByte calls wait before timing out.
    /// </summary>
    public int ReadTimeout
    {
      get { return _sPort.ReadTimeout; }
      set { _sPort.ReadTimeout = value; }
    }

    public int BytesToRead
    {
      get { return _sPort.BytesToRead; }
      set { _sPort.ReadTimeout = value; }
    }

    #endregion
  }
}
