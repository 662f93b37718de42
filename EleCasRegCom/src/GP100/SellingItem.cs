/*
 * Represents one sold line on a bill, either filled property by property or built from raw device
 * values. The second constructor scales the quantity, formats the price, computes a whole-number
 * line total and maps a numeric tax code to a label.
 */
using System;
using System.Linq;

namespace EleCasRegCom.GP100
{
    public class SellingItem
    {
        private string m_BillNumber;
        private string m_Barcode;
        private string m_Price;
        private string m_Amount;
        private string m_VAT;
        private string m_Department;
        private string m_Description;
        private string m_Summary;
        private bool m_IsStorno;

        public string BillNumber { get { return m_BillNumber; } set { m_BillNumber = value; } }
        public string Barcode { get { return m_Barcode; } set { m_Barcode = value; } }
        public string Price { get { return m_Price; } set { m_Price = value; } }
        public string Amount { get { return m_Amount; } set { m_Amount = value; } }
        public string VAT { get { return m_VAT; } set { m_VAT = value; } }
        public string Department { get { return m_Department; } set { m_Department = value; } }
        public string Description { get { return m_Description; } set { m_Description = value; } }
        public string Summary { get { return m_Summary; } set { m_Summary = value; } }
        public bool IsStorno { get { return m_IsStorno; } set { m_IsStorno = value; } }

        /// <summary>
        /// Only Description is initialised here, so it is an empty string rather than null, while
        /// all other properties start at their defaults.
        /// </summary>
        public SellingItem()
        {
            Description = "";
        }
        public SellingItem(string BillNumber, string Barcode, int Price, int Amount, string Department, string VAT)
        {
            IsStorno = false;
            Description = "";
            this.BillNumber = BillNumber;
            this.Barcode = Barcode;
            this.Price = Module.Instance.FormatPrice(Price.ToString(), null,false);
            // The quantity arrives in thousandths, so 1500 becomes 1.5.
            this.Amount = ((decimal)Amount / 1000).ToString();
            this.VAT = VAT;
            this.Department = Department;
            // The total uses the raw integer price, not the formatted Price string set above.
            decimal convprice = Convert.ToDecimal(Price);
            var convamount = Convert.ToDecimal(Amount) / 1000;
            Summary = (convprice * convamount).ToString();

            // Only the part before the first '.' is kept, which truncates rather than rounds:
            // price 333 with amount 1500 gives 499.5, stored as 499, and 250 with 1500 gives
            // 375.0, stored as 375.
            if (Summary.Contains('.'))
                Summary = Summary.Split('.').ElementAt(0);

            // Codes "0" to "8" become tax labels, and any other value is stored unchanged.
            switch (VAT)
            {
                case "0":
                    this.VAT = "А";
                    break;
                case "1":
                    this.VAT = "Г(0%)";
                    break;
                case "2":
                    this.VAT = "Д";
                    break;
                case "3":
                    this.VAT = "Ђ(20%)";
                    break;
                case "4":
                    this.VAT = "Е(8%)";
                    break;
                case "5":
                    this.VAT = "Ж";
                    break;
                case "6":
                    this.VAT = "И";
                    break;
                case "7":
                    this.VAT = "Ј";
                    break;
                case "8":
                    this.VAT = "K";
                    break;
                default:
                    this.VAT = VAT;
                    break;
            }
        }
    }
}
