/*
 * Holds one article's data as plain values. Every field but the row number is a string, so price,
 * VAT and codes are kept as given, with no parsing or checks.
 */
using System;

namespace EleCasRegCom.GP100
{
    public class Article
    {
        private string description;
        private string barcode;
        private string vat;
        private string department;
        private string measure;
        private string price;
        private string internCode;
        /// <summary>
        /// No constructor sets EntireRow or RowNumber, so they stay null and 0 unless assigned.
        /// </summary>
        private string entireRow;
        private int rowNumber;

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        public String Barcode
        {
            get { return barcode; }
            set { barcode = value; }
        }

        public String VAT
        {
            get { return vat; }
            set { vat = value; }
        }

        public String Department
        {
            get { return department; }
            set { department = value; }
        }

        public String Measure
        {
            get { return measure; }
            set { measure = value; }
        }

        public String Price
        {
            get { return price; }
            set { price = value; }
        }
        public String InternCode
        {
            get { return internCode; }
            set { internCode = value; }
        }

        public String EntireRow
        {
            get { return entireRow; }
            set { entireRow = value; }
        }

        public Int32 RowNumber
        {
            get { return rowNumber; }
            set { rowNumber = value; }
        }

        /// <summary>
        /// Leaves every string null and RowNumber 0.
        /// </summary>
        public Article()
        {
        }

        /// <summary>
        /// Arguments come in the order Description, Barcode, Price, VAT, Measure, Department. This
        /// differs from the property order, so positional calls must follow this list.
        /// </summary>
        public Article(String Description, String Barcode, String Price, String VAT, String Measure, String Department)
        {
            this.Description = Description;
            this.Barcode = Barcode;
            this.Price = Price;
            this.VAT = VAT;
            this.Measure = Measure;
            this.Department = Department;
        }

        /// <summary>
        /// Same as the six-argument constructor plus InternCode; with the shorter constructor,
        /// InternCode stays null.
        /// </summary>
        public Article(String Description, String Barcode, String Price, String VAT, String Measure, String Department, String InternCode)
        {
            this.Description = Description;
            this.Barcode = Barcode;
            this.Price = Price;
            this.VAT = VAT;
            this.Measure = Measure;
            this.Department = Department;
            this.InternCode = InternCode;
        }
    }
}
