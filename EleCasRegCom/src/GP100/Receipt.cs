/*
 * Collects the payments, sold items and cashier log entries of one receipt and keeps two running
 * totals as entries are added. AddPayment adds each payment amount to the payment total and copies
 * the bill number, and for dates after a fixed cutoff also the date, from the payment.
 * AddSellingItem adds each item summary to the item total, or subtracts it for storno items. Both
 * totals are stored in whole units and reported again in hundredths by ReceiptTotal and
 * ReceiptTotalAmount.
 */
namespace EleCasRegCom.GP100
{
  public class Receipt
  {
    #region Privatne varijable

    /// <summary>
    /// Raw date text from the last payment that passed the date check, kept beside its parsed form
    /// in _receiptDT.
    /// </summary>
    private string _receiptDateTime;
    private System.DateTime _receiptDT;
    private string _billNumber;
    private System.Collections.Generic.List<CashierLog> _cashierLog = null;
    private System.Collections.Generic.List<Payment> _payments = null;
    private System.Collections.Generic.List<SellingItem> _items = null;
    /// <summary>
    /// Sum of payment amounts in whole units; _recTotalA below is the signed sum of item summaries.
    /// </summary>
    private double _recTotal = 0.0;
    private double _recTotalA = 0.0;

    #endregion

    #region Konstruktor

    public Receipt()
    {
      _payments = new System.Collections.Generic.List<Payment>();
      _items = new System.Collections.Generic.List<SellingItem>();
      _cashierLog = new System.Collections.Generic.List<CashierLog>();
    }

    #endregion

    #region Public property

    public System.Collections.Generic.List<CashierLog> CashierLog
    {
      get { return _cashierLog; }
    }

    public System.Collections.Generic.List<Payment> Payments
    {
      get { return _payments; }
    }

    public System.Collections.Generic.List<SellingItem> Sellingitems
    {
      get { return _items; }
    }

    public string ReceiptDateTime
    {
      get { return _receiptDateTime; }
      set { _receiptDateTime = value; }
    }

    public System.DateTime ReceiptDT
    {
      get { return _receiptDT; }
      set { _receiptDT = value; }
    }

    public string ReceiptTotal
    {
      // Amounts arrive in hundredths and are stored divided by 100, so a payment Amount of "1250"
      // is held as 12.5 and reported here as "1250".
      get { return (_recTotal * 100.0).ToString(); }
    }

    public string ReceiptTotalAmount
    {
      get { return (_recTotalA * 100.0).ToString(); }
    }

    public string BillNumber
    {
      get { return _billNumber; }
      set { _billNumber = value; }
    }

    #endregion

    #region Public methods

    public void AddPayment(Payment payment)
    {
      System.DateTime receiptDT = System.Convert.ToDateTime(payment.DateTime);
      // A payment dated on or before the cutoff leaves the receipt date unchanged; each later
      // payment overwrites it, so the last such payment wins.
      if (receiptDT > new System.DateTime(2010, 1, 1))
      {
        ReceiptDT = receiptDT;
        ReceiptDateTime = payment.DateTime;
      }
      
      // Unlike the date, the bill number is taken from every payment, so the latest one added sets
      // it.
      BillNumber = payment.BillNumber;

      decimal decAmount = System.Convert.ToDecimal(payment.Amount) / 100;
      _recTotal += System.Convert.ToDouble(decAmount);

      _payments.Add(payment);
    }

    public void AddSellingItem(SellingItem item)
    {
      decimal decAmount = System.Convert.ToDecimal(item.Summary) / 100;

      // A storno item's summary lowers the item total instead of raising it, e.g. items of "500"
      // and storno "200" give 3.0.
      if (item.IsStorno)
      {
        _recTotalA -= System.Convert.ToDouble(decAmount);
      }
      else
      {
        _recTotalA += System.Convert.ToDouble(decAmount);
      }

      _items.Add(item);
    }

    public void AddCashierLog(CashierLog log)
    {
      _cashierLog.Add(log);
    }

    #endregion
  }
}
