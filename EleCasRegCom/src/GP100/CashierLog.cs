/*
 * Holds one cashier log entry as plain mutable properties: cashier number and level, a date-time,
 * a description, a bill number and a flag. Every value except the flag is kept as a string, with
 * no parsing or checks.
 */
namespace EleCasRegCom.GP100
{
    public class CashierLog
    {
        private string m_CashierNumber;
        private string m_CashierLevel;
        private string m_DateTime;
        private string m_Description;
        private string m_BillNumber;
        private bool m_IsLog;
        public string CashierNumber { get { return m_CashierNumber; } set { m_CashierNumber = value; } }
        public string CashierLevel { get { return m_CashierLevel; } set { m_CashierLevel = value; } }
        public string DateTime { get { return m_DateTime; } set { m_DateTime = value; } }
        public string Description { get { return m_Description; } set { m_Description = value; } }
        public string BillNumber { get { return m_BillNumber; } set { m_BillNumber = value; } }
        public bool IsLog { get { return m_IsLog; } set { m_IsLog = value; } }
    }
}
