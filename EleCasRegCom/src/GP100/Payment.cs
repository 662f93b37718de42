/*
 * Describes one payment against a bill, with amount and date-time kept as strings and a numeric
 * payment type that also fills in a display name.
 */
namespace EleCasRegCom.GP100
{
    public class Payment
    {
        private string m_BillNumber;
        private string m_Amount;
        private string m_DateTime;
        private int _paymentTypeId = 0;
        private string m_PaymentType;

        public string BillNumber { get { return m_BillNumber; } set { m_BillNumber = value; } }
        public string Amount { get { return m_Amount; } set { m_Amount = value; } }
        public string DateTime { get { return m_DateTime; } set { m_DateTime = value; } }
        /// <summary>
        /// Setting this also sets PaymentType for codes 0 to 3, and any other code leaves
        /// PaymentType as it was. The field initialiser bypasses this setter, so a new Payment has
        /// id 0 but a null PaymentType until the id is assigned.
        /// </summary>
        public int PaymentTypeId {
            get { return _paymentTypeId; }
            set {
                _paymentTypeId = value;

                switch (value)
                {
                    case 0:
                        PaymentType = "Gotovina";
                        break;
                    case 1:
                        PaymentType = "Kartica";
                        break;
                    case 2:
                        PaymentType = "Bon";
                        break;
                    case 3:
                        PaymentType = "Vaučer";
                        break;
                }
            }
        }
        public string PaymentType { get { return m_PaymentType; } set { m_PaymentType = value; } }
    }
}
